using SimpleJSON;

//Mileage points earned by booster pack pulls, kept in the save file.
public class GDMileageSystem {

    private static int mileagePt = 0;

    public static void UpdateMileagePt(int pullCount)
    {
        // No upper bound: pulls only ever add.
        mileagePt += pullCount;
    }

    public static void LoadMileageInfo(JSONNode saveFileNode)
    {
        // An absent key reads as 0. The value is saved as text, which AsInt also reads.
        mileagePt = saveFileNode["mileagePt"].AsInt;
    }

    public static JSONNode SaveMileageInfo(JSONNode saveFileNode)
    {
        saveFileNode["mileagePt"] = mileagePt.ToString();

        return saveFileNode;
    }
}
