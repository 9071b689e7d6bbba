/*
 * Maps game requests onto named sheets and columns held by DataIOManager, so callers pass a typed
 * value instead of sheet and key strings. The save, costume and shop sheets are read and written
 * at row 0, with one column per key, and the typed value cast to int picks the column name from
 * the matching key array. The text, pattern, stage, shop-info and character-name sheets are read
 * by row index instead. DataIOManager must have loaded the sheets before any getter or setter here
 * runs, because every call looks up an already loaded sheet by name.
 */
using System.Collections;
using System.Collections.Generic;
using Macaron;

public static class DataIOUtil
{
    /// <summary>
    /// Sheets whose names begin with "RW_" keep the player's values when the bundled layout
    /// changes. Sheets beginning with "R_" are replaced whenever their bundled content differs, as
    /// DataIOManager.InitData shows.
    /// </summary>
    private const string SAVEDATA_SHEETNAME = "RW_SaveData";
    private const string COSTUMEDATA_SHEETNAME = "RW_CostumeData";
    private const string BALLSHOPDATA_SHEETNAME = "RW_BallShopData";
    private const string SPECIALSHOPDATA_SHEETNAME = "RW_SpecialShopData";
    private const string STAGEDATA_SHEETNAME = "R_StageData";
    private const string PATTERNDATA_SHEETNAME = "R_PatternData";
    private const string TEXTDATA_SHEETNAME = "R_TextData";
    private const string SPECIALSHOPINFODATA_SHEETNAME = "R_SpecialShopInfoData";
    private const string CHARACTERNAMEDATA_SHEETNAME = "R_CharacterNameData";

    private const string PATTERNDATA_GROUP = "group";
    private const string SPECIALSHOPINFODATA_ABILITY = "ability";
    private const string SPECIALSHOPINFODATA_MONEYTYPE = "money_type";
    private const string SPECIALSHOPINFODATA_MONEYVALUE = "money_value";
    private const string SPECIALSHOPINFODATA_APPSTOREID = "appstore_id";
    private const string CHARACTERNAMEDATA_SPECIALNAME0 = "special_name0";
    private const string CHARACTERNAMEDATA_SPECIALNAME1 = "special_name1";
    private const string CHARACTERNAMEDATA_NORMALNAME0 = "normal_name0";
    private const string CHARACTERNAMEDATA_NORMALNAME1 = "normal_name1";

    /// <summary>
    /// Each position must match the int value of the save-data type passed in: 0 reads "high_score"
    /// and 19 reads "easteregg_unlock". If the two orders drift apart, another column is read, and
    /// a value past the end throws IndexOutOfRangeException.
    /// </summary>
    private static readonly string[] SAVEDATA_KEYARRAY = new string[] { "high_score", "sound_onoff", "dead", "dead_front", "dead_back", "dribble", "shoot", "kill_boss_1", "kill_boss_2", "kill_boss_3", "kill_boss_4", "tutorial", "high_perfect", "rating_show", "coin", "costume_price", "no_ads", "recharge_time", "ball_price", "easteregg_unlock" };
    /// <summary>
    /// The costume, ball-shop and special-shop arrays follow the same rule: the type value cast to
    /// int indexes them directly.
    /// </summary>
    private static readonly string[] COSTUMEDATA_KEYARRAY = new string[] { "normal", "germany", "italy", "brazil", "cote", "korea", "argen", "dort", "inter", "hyundai", "mexico" };
    private static readonly string[] BALLSHOPDATA_KEYARRAY = new string[] { "normal", "ball1", "ball2", "ball3", "ball4", "ball5", "ball6" };
    private static readonly string[] SPECIALSHOPDATA_KEYARRAY = new string[] { "manager", "supersaiyan", "devileater", "perguson" };

    public static void InitData()
    {
        DataIOManager.InitData();
    }

    public static int GetSaveDataByInt(E.SAVEDATA_TYPE _type)
    {
        // int.Parse throws FormatException when the stored text is not a whole number, such as an
        // empty field.
        return int.Parse(DataIOManager.GetData(SAVEDATA_SHEETNAME, SAVEDATA_KEYARRAY[(int)_type], 0));
    }

    public static string GetSaveDataByString(E.SAVEDATA_TYPE _type)
    {
        return DataIOManager.GetData(SAVEDATA_SHEETNAME, SAVEDATA_KEYARRAY[(int)_type], 0);
    }

    /// <summary>
    /// The value is kept as given and written out in its ToString form. Each call rewrites the
    /// whole save sheet to disk through DataIOManager.SetData.
    /// </summary>
    public static void SetSaveData(E.SAVEDATA_TYPE _type, object _value)
    {
        DataIOManager.SetData(SAVEDATA_SHEETNAME, SAVEDATA_KEYARRAY[(int)_type], 0, _value);
    }

    public static string GetCostumeDataByString(E.COSTUMEDATA_TYPE _type)
    {
        return DataIOManager.GetData(COSTUMEDATA_SHEETNAME, COSTUMEDATA_KEYARRAY[(int)_type], 0);
    }

    public static void SetCostumeData(E.COSTUMEDATA_TYPE _type, object _value)
    {
        DataIOManager.SetData(COSTUMEDATA_SHEETNAME, COSTUMEDATA_KEYARRAY[(int)_type], 0, _value);
    }

    /// <summary>
    /// This counts the header columns of the loaded sheet, not the entries of COSTUMEDATA_KEYARRAY,
    /// so the two can differ.
    /// </summary>
    public static int GetCostumeDataKeyCount()
    {
        return DataIOManager.GetDataKeyCount(COSTUMEDATA_SHEETNAME);
    }

    public static string GetBallShopDataByString(E.BALLSHOPDATA_TYPE _type)
    {
        return DataIOManager.GetData(BALLSHOPDATA_SHEETNAME, BALLSHOPDATA_KEYARRAY[(int)_type], 0);
    }

    public static void SetBallShopData(E.BALLSHOPDATA_TYPE _type, object _value)
    {
        DataIOManager.SetData(BALLSHOPDATA_SHEETNAME, BALLSHOPDATA_KEYARRAY[(int)_type], 0, _value);
    }

    public static int GetBallShopDataKeyCount()
    {
        return DataIOManager.GetDataKeyCount(BALLSHOPDATA_SHEETNAME);
    }

    public static string GetSpecialShopDataByString(E.SPECIALSHOPDATA_TYPE _type)
    {
        return DataIOManager.GetData(SPECIALSHOPDATA_SHEETNAME, SPECIALSHOPDATA_KEYARRAY[(int)_type], 0);
    }

    public static void SetSpecialShopData(E.SPECIALSHOPDATA_TYPE _type, object _value)
    {
        DataIOManager.SetData(SPECIALSHOPDATA_SHEETNAME, SPECIALSHOPDATA_KEYARRAY[(int)_type], 0, _value);
    }

    public static int GetSpecialShopDataKeyCount()
    {
        return DataIOManager.GetDataKeyCount(SPECIALSHOPDATA_SHEETNAME);
    }

    /// <summary>
    /// Reads the "jap" column, with the text type's int value as the row: the value 3 reads the
    /// fourth line after the header.
    /// </summary>
    public static string GetTextData(E.TEXTDATA_TYPE _type)
    {
        return DataIOManager.GetData(TEXTDATA_SHEETNAME, "jap", (int)_type);
    }

    /// <summary>
    /// Gives the data rows of the loaded pattern sheet, header excluded. Valid indexes for the
    /// pattern getters run from 0 to this count minus one.
    /// </summary>
    public static int GetPatternDataCount()
    {
        return DataIOManager.GetDataCount(PATTERNDATA_SHEETNAME);
    }

    public static int GetStageDataCount()
    {
        return DataIOManager.GetDataCount(STAGEDATA_SHEETNAME);
    }

    public static int GetPatternGroup(int _index)
    {
        return int.Parse(DataIOManager.GetData(PATTERNDATA_SHEETNAME, PATTERNDATA_GROUP, _index));
    }

    /// <summary>
    /// Returns the live row table, not a copy. Edits to it change the in-memory sheet, and the next
    /// SetData on this sheet writes them to disk.
    /// </summary>
    public static Hashtable GetPatternHashtable(int _index)
    {
        return DataIOManager.GetHashtable(PATTERNDATA_SHEETNAME, _index);
    }

    public static Hashtable GetStageHashtable(int _index)
    {
        return DataIOManager.GetHashtable(STAGEDATA_SHEETNAME, _index);
    }

    public static string GetSpecialShopInfoAbility(int _index)
    {
        return DataIOManager.GetData(SPECIALSHOPINFODATA_SHEETNAME, SPECIALSHOPINFODATA_ABILITY, _index);
    }

    public static string GetSpecialShopInfoMoneyType(int _index)
    {
        return DataIOManager.GetData(SPECIALSHOPINFODATA_SHEETNAME, SPECIALSHOPINFODATA_MONEYTYPE, _index);
    }

    /// <summary>
    /// Returns the money value as raw text, unparsed, like every shop-info getter here.
    /// </summary>
    public static string GetSpecialShopInfoMoneyValue(int _index)
    {
        return DataIOManager.GetData(SPECIALSHOPINFODATA_SHEETNAME, SPECIALSHOPINFODATA_MONEYVALUE, _index);
    }

    public static string GetSpecialShopInfoAppstoreId(int _index)
    {
        return DataIOManager.GetData(SPECIALSHOPINFODATA_SHEETNAME, SPECIALSHOPINFODATA_APPSTOREID, _index);
    }

    /// <summary>
    /// The four name getters read different columns of the same row chosen by _index.
    /// </summary>
    public static string GetSpecialName0(int _index)
    {
        return DataIOManager.GetData(CHARACTERNAMEDATA_SHEETNAME, CHARACTERNAMEDATA_SPECIALNAME0, _index);
    }

    public static string GetSpecialName1(int _index)
    {
        return DataIOManager.GetData(CHARACTERNAMEDATA_SHEETNAME, CHARACTERNAMEDATA_SPECIALNAME1, _index);
    }

    public static string GetNormalName0(int _index)
    {
        return DataIOManager.GetData(CHARACTERNAMEDATA_SHEETNAME, CHARACTERNAMEDATA_NORMALNAME0, _index);
    }

    public static string GetNormalName1(int _index)
    {
        return DataIOManager.GetData(CHARACTERNAMEDATA_SHEETNAME, CHARACTERNAMEDATA_NORMALNAME1, _index);
    }

    private static int[] ParseStringArrayToIntArray(string[] _stringArray)
    {
        List<string> stringList = new List<string>(_stringArray);
        // Each element goes through int.Parse, so one bad element throws and no array is returned.
        List<int> intList = stringList.ConvertAll<int>(s => int.Parse(s));
        return intList.ToArray();
    }

    /// <summary>
    /// Splits on commas and reads the first three parts as x, y and z: "1,2.5,0" gives (1, 2.5, 0).
    /// Text with no comma gives (-100, -100, -100).
    /// </summary>
    private static UnityEngine.Vector3 ParseStringToVector3(string _string)
    {
        string[] values = _string.Split(',');
        if (values.Length > 1)
        {
            return new UnityEngine.Vector3(float.Parse(values[0]), float.Parse(values[1]), float.Parse(values[2]));
        }
        return new UnityEngine.Vector3(-100f, -100f, -100f);
    }

    private static string[] ParseStringToStringArray(string _string)
    {
        // Text without a comma comes back as a one-element array; "a,b" gives {"a", "b"} and "a,"
        // gives {"a", ""}.
        if (_string.Contains(",")) return _string.Split(',');
        else return new string[] { _string };
    }

    /// <summary>
    /// Uses the same split rule as the string version, with each part passed to float.Parse:
    /// "0.5,2" gives {0.5, 2}. An empty part, as after a trailing comma, throws FormatException.
    /// </summary>
    private static float[] ParseStringToFloatArray(string _string)
    {
        if (_string.Contains(","))
        {
            string[] values = _string.Split(',');
            float[] result = new float[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                result[i] = float.Parse(values[i]);
            }
            return result;
        }
        return new float[] { float.Parse(_string) };
    }

    /// <summary>
    /// Integer counterpart of the float parser: "3" gives {3} and "1,4,9" gives {1, 4, 9}.
    /// </summary>
    private static int[] ParseStringToIntArray(string _string)
    {
        if (_string.Contains(","))
        {
            string[] values = _string.Split(',');
            int[] result = new int[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                result[i] = int.Parse(values[i]);
            }
            return result;
        }
        return new int[] { int.Parse(_string) };
    }
}
