using System;
using System.ServiceModel;

//The game server's WCF service contract (its proxy: ArmorBlitzServerServicesClient).
//SOAP 1.1 actions: http://tempuri.org/IArmorBlitzServerServices/<Operation>.
[ServiceContract(Namespace = "http://tempuri.org/")]
public interface IArmorBlitzServerServices {

    [OperationContract]
    string SendServerRequest(string request);

    /// <summary>
    /// The answer carries the server's time, which seeds CustomTimeManager.
    /// </summary>
    [OperationContract]
    string LogInUser(string userEmail, DateTime loginTime);
}
