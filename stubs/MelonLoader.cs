// Stand-in for the MelonLoader mod loader: the mod's base class, the attribute it is found by, and
// preferences in UserData/MelonPreferences.cfg: "[Category]", then "Identifier = value" lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MelonLoader
{
    public abstract class MelonMod
    {
        public virtual void OnInitializeMelon() { }
        public virtual void OnUpdate() { }
        public virtual void OnLateUpdate() { }
        public virtual void OnFixedUpdate() { }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class MelonInfoAttribute : Attribute
    {
        // The mod's class, which the loader creates.
        public readonly Type Type;

        /// <summary>
        /// Name, version and author are dropped in this stub, whereas MelonLoader keeps them on the
        /// attribute.
        /// </summary>
        public MelonInfoAttribute(Type type, string name, string version, string author)
        {
            Type = type;
        }
    }

    public static class MelonPreferences
    {
        private const string FilePath = "UserData/MelonPreferences.cfg";

        public static MelonPreferences_Category CreateCategory(string identifier)
        {
            return new MelonPreferences_Category { Identifier = identifier };
        }

        // "Category.Identifier" -> value, as the file holds them
        internal static Dictionary<string, string> Read()
        {
            Dictionary<string, string> all = new Dictionary<string, string>();
            string category = "";

            // MelonLoader reads this file as TOML; this stub only splits lines on the first '=',
            // so a quoted value keeps its quotes.
            foreach (string line in File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0])
            {
                string[] pair = line.Split('=', 2);

                if (line.StartsWith("["))
                {
                    category = line.Trim('[', ']', ' ');
                }
                else if (pair.Length == 2)
                {
                    all[category + "." + pair[0].Trim()] = pair[1].Trim();
                }
            }

            return all;
        }

        internal static void Write(string key, string value)
        {
            Dictionary<string, string> all = Read();
            all[key] = value;
            Directory.CreateDirectory("UserData");
            File.WriteAllLines(FilePath, all.GroupBy(p => p.Key.Split('.')[0]).SelectMany(
                c => c.Select(p => p.Key.Split('.')[1] + " = " + p.Value).Prepend("[" + c.Key + "]")));
        }
    }

    public class MelonPreferences_Category
    {
        internal string Identifier;

        // Takes the value saved in the file where there is one, else the default.
        public MelonPreferences_Entry<T> CreateEntry<T>(string identifier, T defaultValue, string displayName)
        {
            // The displayName argument is ignored here, whereas MelonLoader stores it on the
            // entry.
            MelonPreferences_Entry<T> entry = new MelonPreferences_Entry<T> { _key = Identifier + "." + identifier };
            bool saved = MelonPreferences.Read().TryGetValue(entry._key, out string text);
            entry._value = saved ? (T)Convert.ChangeType(text, typeof(T)) : defaultValue;
            return entry;
        }
    }

    public class MelonPreferences_Entry<T>
    {
        internal string _key;
        internal T _value;

        // Setting it writes the preferences file.
        public T Value
        {
            get { return _value; }
            set { _value = value; MelonPreferences.Write(_key, value.ToString()); }
        }
    }
}
