/*
 * A small key/value store kept in a file of the data folder, one JSON line holding every entry.
 * Given a key (hex) and an IV (hex), the line is written and read encrypted. Values are kept as
 * text; the file is read on first use and written by Write (or by a setter asked to write).
 */
using System;
using System.Collections.Generic;
using System.IO;
using BrataRen.Framework.Services.Database;
using UnityEngine;

namespace BrataRen.Framework.Util
{
    public class DictionaryFile
    {
        private readonly string _name;
        private readonly string _key;
        private readonly string _iv;
        private Dictionary<string, string> _values;

        public DictionaryFile(string name) : this(name, string.Empty, string.Empty)
        {
        }

        public DictionaryFile(string name, string key, string iv)
        {
            _name = name;
            _key = key;
            _iv = iv;
        }

        private bool Encrypted
        {
            get { return !string.IsNullOrEmpty(_key); }
        }

        private string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, _name); }
        }

        private Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                {
                    var reader = Encrypted
                        ? new EncryptedLocalReader(FilePath, _key, Convert.FromHexString(_iv))
                        : new LocalFileReader(FilePath);
                    var line = reader.ReadLine();
                    reader.Close();
                    _values = string.IsNullOrEmpty(line)
                        ? new Dictionary<string, string>()
                        : Json.Deserialize<Dictionary<string, string>>(line);
                }
                return _values;
            }
        }

        public string GetString(string key, string def = null)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : def;
        }

        public void SetString(string key, string value, bool write = false)
        {
            Values[key] = value;
            if (write)
            {
                Write();
            }
        }

        public int GetInt(string key, int def)
        {
            int value;
            return int.TryParse(GetString(key), out value) ? value : def;
        }

        public void SetInt(string key, int value, bool write = false)
        {
            SetString(key, value.ToString(), write);
        }

        public void Write()
        {
            var writer = Encrypted
                ? new EncryptedLocalWriter(FilePath, _key, Convert.FromHexString(_iv))
                : new LocalFileWriter(FilePath);
            writer.WriteLine(Json.Serialize(Values));
            writer.Close();
        }
    }
}
