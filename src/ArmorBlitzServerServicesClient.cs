/*
 * Forwards each service call unchanged to the WCF channel that ClientBase opens for the endpoint;
 * before the base constructor builds that channel, a BasicHttpBinding gets its message and reader
 * limits raised to the maximum.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

//The WCF client (proxy) of IArmorBlitzServerServices.
public class ArmorBlitzServerServicesClient : ClientBase<IArmorBlitzServerServices>, IArmorBlitzServerServices {

    public ArmorBlitzServerServicesClient(Binding binding, EndpointAddress remoteAddress) : base(allow_large_messages(binding), remoteAddress)
    {
    }

    public string SendServerRequest(string request)
    {
        return Channel.SendServerRequest(request);
    }

    public string LogInUser(string userEmail, DateTime loginTime)
    {
        return Channel.LogInUser(userEmail, loginTime);
    }

    //A save file can be larger than the binding's default 64 KB message.
    static Binding allow_large_messages(Binding binding)
    {
        // Any other binding type is passed on unchanged.
        BasicHttpBinding httpBinding = binding as BasicHttpBinding;

        if (httpBinding != null)
        {
            httpBinding.MaxReceivedMessageSize = int.MaxValue;
            httpBinding.MaxBufferSize = int.MaxValue;
            // Reader quotas cap string and array lengths separately from the message size.
            httpBinding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
        }

        return binding;
    }
}
