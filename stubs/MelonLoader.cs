// Stand-in for the MelonLoader mod loader: the mod's base class, the attribute it is found by, and
// preferences kept in UserData/MelonPreferences.cfg under the working folder, as "[Category]" lines
// followed by "Identifier = value" lines.
using System;
using System.Collections.Generic;
using System.IO;
using Saved = System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>;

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

        internal static Saved Read()
        {
            Saved all = new Saved();
            Dictionary<string, string> category = null;

            foreach (string raw in File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0])
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    all[line.Trim('[', ']')] = category = new Dictionary<string, string>();
                }
                else if (category != null && eq > 0)
                {
                    category[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }

            return all;
        }

        internal static void Write(string category, string identifier, string value)
        {
            Saved all = Read();
            all.TryAdd(category, new Dictionary<string, string>());
            all[category][identifier] = value;
            List<string> lines = new List<string>();

            foreach (KeyValuePair<string, Dictionary<string, string>> c in all)
            {
                lines.Add("[" + c.Key + "]");

                foreach (KeyValuePair<string, string> e in c.Value)
                {
                    lines.Add(e.Key + " = " + e.Value);
                }
            }

            Directory.CreateDirectory("UserData");
            File.WriteAllLines(FilePath, lines);
        }
    }

    public class MelonPreferences_Category
    {
        internal string Identifier;

        // Takes the value saved in the file where there is one, else the default.
        public MelonPreferences_Entry<T> CreateEntry<T>(string identifier, T defaultValue, string displayName)
        {
            string saved = null;
            MelonPreferences.Read().GetValueOrDefault(Identifier)?.TryGetValue(identifier, out saved);
            T value = saved == null ? defaultValue : (T)Convert.ChangeType(saved, typeof(T));
            return new MelonPreferences_Entry<T> { _category = Identifier, _identifier = identifier, _value = value };
        }
    }

    public class MelonPreferences_Entry<T>
    {
        internal string _category, _identifier;
        internal T _value;

        // Setting it writes the preferences file.
        public T Value
        {
            get { return _value; }
            set { _value = value; MelonPreferences.Write(_category, _identifier, value.ToString()); }
        }
    }
}
