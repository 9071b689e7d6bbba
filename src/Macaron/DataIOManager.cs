/*
 * Keeps tab-separated data sheets as files beside the app's persistent data folder, seeds them
 * from text assets under Resources/NewDataStorage, and serves their cells from memory. InitData
 * reads the sheet list, creates any missing file from its bundled asset and refreshes outdated
 * ones. It then parses every file into a DataSheet held in _dataSheets by name. GetData,
 * GetHashtable and the count getters read only that dictionary, while SetData changes it and then
 * rewrites the whole file. A sheet's text is a header line of tab-separated keys, followed by one
 * line per row; each row becomes a Hashtable keyed by column name.
 */
namespace Macaron
{
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public static class DataIOManager
    {
        /// <summary>
        /// Taken relative to Application.dataPath by the list builder. GetBytesDataFromResources
        /// drops its first 11 characters, "/Resources/", to get the Resources.Load folder
        /// "NewDataStorage/".
        /// </summary>
        private const string DATASTORAGE_PATH = "/Resources/NewDataStorage/";//작업디렉토리 경로
        private const string DATA_SHEET_LIST_NAME = "DataSheetList";
        private const string EXTENSION = ".macaron";//저장파일 확장자

        /// <summary>
        /// When false, only warning-level messages print; plain logs and errors are dropped.
        /// </summary>
        private static bool _isDebugMode = true;
        /// <summary>
        /// Maps sheet name to parsed sheet. InitData fills it with Add, so a second InitData on the
        /// same dictionary throws on the first repeated name. LoadDataFromTSV replaces the
        /// dictionary instead.
        /// </summary>
        private static Dictionary<string, DataSheet> _dataSheets = new Dictionary<string, DataSheet>();

        public static void InitData()
        {
            var dbList = GetDataSheetList();
            for (int i = 0; i < dbList.Length; i++)
            {
                var isExist = CheckTSVExist(dbList[i]);
                // A missing file is only created here; it is parsed together with the rest in the
                // second loop.
                if (!isExist) CreateTSV(dbList[i]);
                else
                {
                    // Any byte difference from the bundled asset, line endings included, replaces
                    // the saved file, so local edits to these sheets never survive a mismatch.
                    if (dbList[i].StartsWith("R_"))
                    {
                        var tsvData = GetBytesDataFromTSV(dbList[i]);
                        var resourceData = GetBytesDataFromResources(dbList[i]);
                        var tsvHash = GetMD5HashCode(tsvData);
                        var resourceHash = GetMD5HashCode(resourceData);

                        if (!tsvHash.Equals(resourceHash))
                        {
                            DeleteTSV(dbList[i]);
                            CreateTSV(dbList[i]);
                            Logger(" TSV File Change (R_) : " + dbList[i], LogType.Warning);
                        }
                    }
                    else if (dbList[i].StartsWith("RW_"))
                    {
                        var tsvKeyCount = GetKeyCountFromTSV(dbList[i]);
                        var tsvDataCount = GetDataCountFromTSV(dbList[i]);
                        var resourceKeyCount = GetKeyCountFromResources(dbList[i]);
                        var resourceDataCount = GetDataCountFromResources(dbList[i]);

                        // Only a change in the key count or the line count triggers a merge. An
                        // edit to bundled values alone leaves the saved file as is, so the player's
                        // values survive.
                        if (tsvKeyCount != resourceKeyCount || tsvDataCount != resourceDataCount)
                        {
                            // The saved text has to be read before DeleteTSV, because afterwards
                            // only the fresh copy of the bundled file remains.
                            var tsvText = BytesToString(GetBytesDataFromTSV(dbList[i]));
                            DataSheet tsvSheet = new DataSheet(tsvText);

                            DeleteTSV(dbList[i]);
                            CreateTSV(dbList[i]);

                            var newText = BytesToString(GetBytesDataFromTSV(dbList[i]));
                            DataSheet newSheet = new DataSheet(newText);

                            var mergedDataSheet = MergeData(tsvSheet, newSheet); //new data sheet is Parent
                            var resultText = ParseDataSheetToString(mergedDataSheet);
                            SaveTSV(dbList[i], StringToBytes(resultText));

                            Logger(" TSV File Change : (RW_) " + dbList[i], LogType.Warning);
                        }
                    }
                }
            }

            // This loop runs only after every file has been created or refreshed, so each sheet
            // parses its final on-disk text.
            for (int i = 0; i < dbList.Length; i++)
            {
                var dataText = BytesToString(GetBytesDataFromTSV(dbList[i]));
                DataSheet dataSheet = new DataSheet(dataText);
                _dataSheets.Add(dbList[i], dataSheet);
            }
            Logger(" *** Load Complete ***");
        }

        /// <summary>
        /// Reloads every sheet into a new dictionary without InitData's hash or layout checks; only
        /// missing files are recreated.
        /// </summary>
        public static bool LoadDataFromTSV()
        {
            _dataSheets = new Dictionary<string, DataSheet>();
            string[] dbList = GetDataSheetList();
            for (int i = 0; i < dbList.Length; i++)
            {
                bool isExist = CheckTSVExist(dbList[i]);
                if (!isExist)
                {
                    CreateTSV(dbList[i]);
                }

                string s = BytesToString(GetBytesDataFromTSV(dbList[i]));
                DataSheet sheet = new DataSheet(s);
                _dataSheets.Add(dbList[i], sheet);
            }

            return true;
        }

        public static string GetData(string _dataSheetName, string _key, int _index)
        {
            // Throws KeyNotFoundException for an unloaded sheet or a missing row. A key missing
            // from the row gives null from the Hashtable, and ToString on that null throws.
            return _dataSheets[_dataSheetName]._data[_index][_key].ToString();
        }

        public static void SetData(string _dataSheetName, string _key, int _index, object _value)
        {
            // An index equal to the row count adds a new row holding only this key. Its other
            // columns come out empty when the sheet is written.
            if (_index >= _dataSheets[_dataSheetName]._data.Count)
            {
                Hashtable _hashtable = new Hashtable();
                _hashtable.Add(_key, _value);
                _dataSheets[_dataSheetName]._data.Add(_index, _hashtable);
            }
            else if (!_dataSheets[_dataSheetName]._data[_index].ContainsKey(_key))
            {
                _dataSheets[_dataSheetName]._data[_index].Add(_key, _value);
            }
            else
            {
                _dataSheets[_dataSheetName]._data[_index][_key] = _value;
            }

            // Every set serializes and writes the whole sheet, so ten sets mean ten full file
            // writes.
            string s = ParseDataSheetToString(_dataSheets[_dataSheetName]);
            
            SaveTSV(_dataSheetName, StringToBytes(s));
        }

        public static int GetDataCount(string _dataSheetName)
        {
            return _dataSheets[_dataSheetName]._data.Count;
        }

        public static int GetDataKeyCount(string _dataSheetName)
        {
            return _dataSheets[_dataSheetName]._keyList.Count;
        }

        public static Hashtable GetHashtable(string _dataSheetName, int _index)
        {
            // Returns the stored row itself; edits to it reach the file only with the next SetData
            // on this sheet.
            return _dataSheets[_dataSheetName]._data[_index];
        }

        /// <summary>
        /// Writes the header, then the rows joined by "\n", with no newline after the last: keys a
        /// and b with one row {a=1, b=2} give "a\tb\n1\t2". Rows are read by index from 0 to
        /// Count-1. Only keys in _keyList are written, so row entries under any other key are
        /// dropped.
        /// </summary>
        private static string ParseDataSheetToString(DataSheet _dataSheet)
        {
            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < _dataSheet._keyList.Count; i++)
            {
                if (i == 0) builder.Append(_dataSheet._keyList[i]);
                else
                {
                    builder.Append("\t");
                    builder.Append(_dataSheet._keyList[i]);
                }
            }
            builder.Append("\n");

            for (int i = 0; i < _dataSheet._data.Count; i++)
            {
                if (i != 0) builder.Append("\n");

                for (int j = 0; j < _dataSheet._keyList.Count; j++)
                {
     
                    // A missing key yields null, which StringBuilder.Append writes as nothing,
                    // leaving an empty field between the tabs.
                    if (j == 0) builder.Append(_dataSheet._data[i][_dataSheet._keyList[j]]);
                    else
                    {
                        builder.Append("\t");
                        builder.Append(_dataSheet._data[i][_dataSheet._keyList[j]]);
                    }
                }
            }

            return builder.ToString();
        }

        private static DataSheet MergeData(DataSheet _oldDataSheet, DataSheet _newDataSheet)
        {
            // DataSheet is a struct holding references, so this copy shares rows with
            // _newDataSheet, and the loop below edits those rows in place. A row that only the old
            // sheet has is added; its keys that only the new layout has are written empty.
            DataSheet _mergedDataSheet = _newDataSheet;
            for (int i = 0; i < _oldDataSheet._data.Count; i++)
            {
                if (!_mergedDataSheet._data.ContainsKey(i)) _mergedDataSheet._data.Add(i, new Hashtable());
                for (int j = 0; j < _oldDataSheet._keyList.Count; j++)
                {
                    // Old values overwrite new ones only for keys the old header lists. A key
                    // dropped from the new header is copied here but is not written out, because
                    // serialization follows the new key list.
                    _mergedDataSheet._data[i][_oldDataSheet._keyList[j]] = _oldDataSheet._data[i][_oldDataSheet._keyList[j]];
                }
            }
            return _mergedDataSheet;
        }

        private static void ParseStringToDictionary(string _data, out SortedDictionary<int, Hashtable> _sDictionary, out List<string> _keyList)
        {
            _sDictionary = new SortedDictionary<int, Hashtable>();
            _keyList = new List<string>();

            string[] lines = _data.Split('\n');

            for (int i = 0; i < lines.Length; i++)
            {
                if (i == 0)
                {
                    string[] _kList = lines[i].Split('\t');

                    for (int j = 0; j < _kList.Length; j++)
                    {
                        // Drops the last character when a field holds a '\r', so "score\r" from a
                        // CRLF file becomes "score".
                        if (_kList[j].Contains("\r")) _kList[j] = _kList[j].Substring(0, _kList[j].Length - 1);
                        _keyList.Add(_kList[j]);
                    }
                }
                else
                {
                    // An empty last line, as in a file that ends with a newline, is no row.
                    if (i == lines.Length - 1 && lines[i].Length == 0) break;

                    Hashtable _hashtable = new Hashtable();

                    string[] value = lines[i].Split('\t');

                    for (int j = 0; j < _keyList.Count; j++)
                    {
                        if (value[j].Contains("\r")) value[j] = value[j].Substring(0, value[j].Length - 1);
                        _hashtable.Add(_keyList[j], value[j]);
                    }

                    // Row keys start at 0 for the first line after the header. Each such line
                    // needs at least as many tab fields as there are keys; a shorter line throws.
                    _sDictionary.Add(i - 1, _hashtable);
                }
            }
        }

        /// <summary>
        /// Counts the columns in the bundled asset's header, the text up to the first '\n' split on
        /// tabs: "a\tb\tc\n..." gives 3.
        /// </summary>
        private static int GetKeyCountFromResources(string _fileName)
        {
            byte[] data = GetBytesDataFromResources(_fileName);

            string s = BytesToString(data);
            int index = s.IndexOf('\n');
            s = s.Substring(0, index);

            string[] keyList = s.Split('\t');
            return keyList.Length;
        }

        /// <summary>
        /// Counts the pieces of a '\n' split, header and any empty piece after a final newline
        /// included: "a\n1\n2\n" gives 4.
        /// </summary>
        private static int GetDataCountFromResources(string _fileName)
        {
            byte[] data = GetBytesDataFromResources(_fileName);

            string s = BytesToString(data);
            string[] lines = s.Split('\n');
            return lines.Length;
        }

        /// <summary>
        /// The saved-file counters use the same method as the resource ones, so InitData compares
        /// like with like.
        /// </summary>
        private static int GetKeyCountFromTSV(string _fileName)
        {
            byte[] data = GetBytesDataFromTSV(_fileName);

            string s = BytesToString(data);
            int index = s.IndexOf('\n');
            s = s.Substring(0, index);

            string[] keyList = s.Split('\t');

            return keyList.Length;
        }

        private static int GetDataCountFromTSV(string _fileName)
        {
            byte[] data = GetBytesDataFromTSV(_fileName);

            string s = BytesToString(data);
            string[] lines = s.Split('\n');

            return lines.Length;
        }

        /// <summary>
        /// Produces lowercase hex of the MD5 digest, two digits per byte. The 16-byte digest always
        /// gives 32 characters, so the final pad adds nothing.
        /// </summary>
        private static string GetMD5HashCode(byte[] _bytes)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

            byte[] hash = md5.ComputeHash(_bytes);
            md5.Clear();

            StringBuilder hashCode = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                hashCode.Append(System.Convert.ToString(hash[i], 16).PadLeft(2, '0'));
            }

            return hashCode.ToString().PadLeft(32, '0');
        }

        /// <summary>
        /// Logs an error and returns null when the file is absent, so callers that decode the
        /// result need the file to exist.
        /// </summary>
        private static byte[] GetBytesDataFromTSV(string _fileName)
        {
            string filePath = GetTSVPath(_fileName);
            if (File.Exists(filePath))
            {
                return File.ReadAllBytes(filePath);
            }
            else
            {
                Logger("GetBytesDataFromTSV : File Not Exist", LogType.Error);
                return null;
            }
        }

        /// <summary>
        /// Copies the bundled asset's bytes unchanged to the saved path, overwriting any file
        /// already there.
        /// </summary>
        private static void CreateTSV(string _fileName)
        {
            byte[] data = GetBytesDataFromResources(_fileName);
            SaveTSV(_fileName, data);
        }

        /// <summary>
        /// Write failures are logged and swallowed; the in-memory sheet keeps the new value either
        /// way.
        /// </summary>
        public static void SaveTSV(string _fileName, byte[] _bytes)
        {
            string tsvPath = GetTSVPath(_fileName);

            try
            {
                File.WriteAllBytes(tsvPath, _bytes);
            }
            catch
            {
                Logger("SaveTSV : File Write Error", LogType.Error);
            }
        }

        /// <summary>
        /// File.Delete does nothing for a missing file, so an error here comes from access or path
        /// problems.
        /// </summary>
        public static void DeleteTSV(string _fileName)
        {
            string tsvPath = GetTSVPath(_fileName);

            try
            {
                File.Delete(tsvPath);
            }
            catch
            {
                Logger("DeleteTSV : File Delete Error", LogType.Error);
            }
        }

        /// <summary>
        /// Works on the ".pdd" file from GetOldTSVPath rather than the ".macaron" one.
        /// </summary>
        public static void DeleteOldTSV(string _fileName)
        {
            string tsvPath = GetOldTSVPath(_fileName);

            try
            {
                File.Delete(tsvPath);
            }
            catch
            {
                Logger("DeleteTSV : File Delete Error", LogType.Error);
            }
        }

        public static bool CheckTSVExist(string _fileName)
        {
            string tsvPath = GetTSVPath(_fileName);

            if (File.Exists(tsvPath)) return true;
            else return false;
        }

        public static bool CheckOldTSVExist(string _fileName)
        {
            string tsvPath = GetOldTSVPath(_fileName);

            if (File.Exists(tsvPath)) return true;
            else return false;
        }

        /// <summary>
        /// Uses the parent of persistentDataPath, cut at its last '/': "/data/app/files" puts
        /// "RW_SaveData" at "/data/app/RW_SaveData.macaron". The folder is logged on every call.
        /// </summary>
        private static string GetTSVPath(string _fileName)
        {
            _fileName = string.Format("{0}{1}", _fileName, EXTENSION);
            string external = UnityEngine.Application.persistentDataPath;
            external = external.Substring(0, external.LastIndexOf('/'));
            UnityEngine.Debug.Log("android path = " + external);

            return Path.Combine(external, _fileName);
        }

        internal static string GetOldTSVPath(string _fileName)
        {
            _fileName = string.Format("{0}{1}", _fileName, ".pdd");
            string external = UnityEngine.Application.persistentDataPath;
            external = external.Substring(0, external.LastIndexOf('/'));
            UnityEngine.Debug.Log("android path = " + external);

            return Path.Combine(external, _fileName);
        }

        /// <summary>
        /// Reads one sheet name per line of the bundled list. A list with one name and no newline
        /// still gives a one-element array.
        /// </summary>
        private static string[] GetDataSheetList()
        {
            byte[] _bytes = GetBytesDataFromResources(DATA_SHEET_LIST_NAME);
            string s = BytesToString(_bytes);
            if (s.Contains("\n")) return s.Split('\n');
            else return new string[1] { s };
        }

        /// <summary>
        /// Resources.Load takes a path under a Resources folder, without extension: "RW_SaveData"
        /// loads "NewDataStorage/RW_SaveData". A missing or empty asset logs an error and returns
        /// null.
        /// </summary>
        private static byte[] GetBytesDataFromResources(string _fileName)
        {
            string filePath = string.Format("{0}{1}", DATASTORAGE_PATH.Substring(11), _fileName);
            TextAsset asset = UnityEngine.Resources.Load(filePath) as TextAsset;

            if (asset == null)
            {
                Logger("GetBytesDataFromResources : File Not Exist", LogType.Error);
                return null;
            }
            else if (asset.bytes == null || asset.bytes.Length <= 0)
            {
                Logger("GetBytesDataFromResources : File Empty", LogType.Error);
                return null;
            }
            else
            {
                return asset.bytes;
            }
        }

        //DataSheetList.txt 파일 생성
        private static void CreateDataSheetList()
        {
            // Reads files straight from Application.dataPath plus DATASTORAGE_PATH, top level
            // only.
            DirectoryInfo d = new DirectoryInfo(UnityEngine.Application.dataPath + DATASTORAGE_PATH);
            FileInfo[] _files = d.GetFiles("*.txt", SearchOption.TopDirectoryOnly);

            string filePath = string.Format("{0}{1}{2}{3}", UnityEngine.Application.dataPath, DATASTORAGE_PATH, DATA_SHEET_LIST_NAME, ".txt");

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
                Logger("File Delete : DataSheetList.txt");
            }

            //문서명을 읽고 담음
            StringBuilder b = new StringBuilder();
            string _fileName = string.Empty;

            for (int i = 0; i < _files.Length; i++)
            {
                _fileName = _files[i].Name;
                // Keeps the text before the first '.', so "R_TextData.txt" becomes "R_TextData";
                // the list file itself is skipped.
                _fileName = _fileName.Substring(0, _fileName.IndexOf('.'));

                if (_fileName.Equals(DATA_SHEET_LIST_NAME)) continue;

                if (b.Length < 1) b.Append(_fileName);
                else
                {
                    b.Append("\n");
                    b.Append(_fileName);
                }
            }

            // Names are joined with "\n" and no trailing newline, which matches the split in
            // GetDataSheetList.
            File.WriteAllText(filePath, b.ToString());
            Logger("File Create : DataSheetList.txt");
        }

        private static string BytesToString(byte[] _bytes)
        {
            return Encoding.UTF8.GetString(_bytes);
        }
        public static byte[] StringToBytes(string _string)
        {
            return Encoding.UTF8.GetBytes(_string);
        }

        private static void Logger(string _log)
        {
            if (!_isDebugMode) return;
            Logger(_log, LogType.Log);
        }

        private static void Logger(string _log, LogType _type)
        {
            // Warnings pass even when _isDebugMode is false, so InitData's file-change notices
            // always print.
            if (!_isDebugMode && _type != LogType.Warning) return;

            switch (_type)
            {
                case LogType.Log:
                    UnityEngine.Debug.Log(_log);
                    break;
                case LogType.Error:
                    UnityEngine.Debug.LogError(_log);
                    break;
                case LogType.Warning:
                    UnityEngine.Debug.LogWarning(_log);
                    break;
            }
        }

        /// <summary>
        /// Rows are keyed by their 0-based line number after the header. _keyList keeps the
        /// header's column order, which ParseDataSheetToString follows when writing.
        /// </summary>
        private struct DataSheet
        {
            public SortedDictionary<int, Hashtable> _data;
            public List<string> _keyList;

            public DataSheet(string _text)
            {
                DataIOManager.ParseStringToDictionary(_text, out _data, out _keyList);
            }
        }

    }
}
