/*
 * Reads the old tab-separated tables PDSaveData and PDCostumeData into the two static lists. Each
 * data line becomes one Hashtable keyed by the first line's column names, with every value kept as
 * a string. LoadAllData replaces both lists each time it runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// 이전 버전 저장파일(.pdd) 읽기. 탭 구분, 첫 줄은 열 이름, 이후 한 줄에 한 행.
/// </summary>
public static class GLManager
{
    public static List<Hashtable> saveDataTableList = new List<Hashtable>();
    public static List<Hashtable> costumeDataTableList = new List<Hashtable>();

    public static void LoadAllData()
    {
        saveDataTableList = LoadTable("PDSaveData");
        costumeDataTableList = LoadTable("PDCostumeData");
    }

    // 파일이 없으면 빈 목록
    static List<Hashtable> LoadTable(string name)
    {
        List<Hashtable> table = new List<Hashtable>();
        string path = Macaron.DataIOManager.GetOldTSVPath(name);
        if (!File.Exists(path)) return table;

        string[] lines = File.ReadAllLines(path);
        if (lines.Length == 0) return table;
        string[] keys = lines[0].Split('\t');
        for (int i = 1; i < lines.Length; i++)
        {
            if (lines[i].Length == 0) continue;
            string[] values = lines[i].Split('\t');
            Hashtable row = new Hashtable();
            for (int j = 0; j < keys.Length && j < values.Length; j++)
            {
                row[keys[j]] = values[j];
            }
            table.Add(row);
        }
        return table;
    }
}
