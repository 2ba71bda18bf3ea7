/*
 * Persists values as JSON text files. The SaveArray overloads replace a whole file with an
 * indented object whose only property, "data", holds the array. The Save overloads instead merge
 * into a file that already holds a JSON object. A scalar is wrapped in a one-element array. The
 * private array overload then snapshots the file's bytes, parses it, sets the named property to a
 * {"data": [...]} object and rewrites the file, writing the snapshot back if a step throws. Each
 * CreateJsonData overload builds the same {"data": ...} wrapper.
 */
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ML903NearLink.Common
{
    public static partial class JsonData
    {
        /// <summary>
        /// The JSON is built before the try; opening the file creates or truncates it, and any
        /// failure while writing returns false. For {1, 2} the file holds an indented {"data": [1,
        /// 2]} followed by a line break.
        /// </summary>
        public static bool SaveArray(string file, int[] value)
        {
            string text = CreateJsonData(value).ToString(Formatting.Indented);
            try
            {
                StreamWriter streamWriter = new StreamWriter(file);
                streamWriter.Write(text);
                streamWriter.WriteLine();
                streamWriter.Close();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same flow as the int[] overload, for strings.
        /// </summary>
        public static bool SaveArray(string file, string[] value)
        {
            string text = CreateJsonData(value).ToString(Formatting.Indented);
            try
            {
                StreamWriter streamWriter = new StreamWriter(file);
                streamWriter.Write(text);
                streamWriter.WriteLine();
                streamWriter.Close();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same flow again, for doubles.
        /// </summary>
        public static bool SaveArray(string file, double[] value)
        {
            string text = CreateJsonData(value).ToString(Formatting.Indented);
            try
            {
                StreamWriter streamWriter = new StreamWriter(file);
                streamWriter.Write(text);
                streamWriter.WriteLine();
                streamWriter.Close();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Wraps the value in a one-element array, so the stored entry is {"data": [value]} rather
        /// than a bare number; Save(f, "Speed", 5) on {"Mode": 1} gives {"Mode": 1, "Speed":
        /// {"data": [5]}}.
        /// </summary>
        public static bool Save(string file, string valueName, int value)
        {
            int[] values = new int[1] { value };
            return Save(file, valueName, values);
        }

        /// <summary>
        /// Same wrapping for a string: "on" is stored as {"data": ["on"]}.
        /// </summary>
        public static bool Save(string file, string valueName, string value)
        {
            string[] values = new string[1] { value };
            return Save(file, valueName, values);
        }

        public static bool Save(string file, string valueName, double value)
        {
            double[] values = new double[1] { value };
            return Save(file, valueName, values);
        }

        /// <summary>
        /// The file must already exist: the backup read is outside the try, so a missing or
        /// unreadable file throws to the caller instead of returning false.
        /// </summary>
        private static bool Save(string file, string valueName, int[] value)
        {
            byte[] bytes;
            using (FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
            {
                // Raw bytes are kept so a failed merge can put the earlier content back.
                bytes = new byte[fileStream.Length];
                fileStream.Read(bytes, 0, bytes.Length);
                fileStream.Close();
            }
            // The value is serialized before the try, so only file and parse errors lead to a
            // restore.
            string json = CreateJsonData(value).ToString(Formatting.Indented);
            try
            {
                StreamReader streamReader = new StreamReader(file, Encoding.GetEncoding("utf-8"));
                string text = streamReader.ReadToEnd();
                // The reader is closed before the writer, or the restore below, opens the same
                // path. In the other order the writer would fail while the file is still held open.
                streamReader.Close();
                // Text that is not a JSON object, such as an array or an empty file, makes Parse
                // throw and takes the restore path.
                dynamic val = JObject.Parse(text);
                // Adds the property, or replaces an existing one of that name, leaving other
                // properties untouched.
                val[valueName] = JToken.Parse(json);
                StreamWriter streamWriter = new StreamWriter(file);
                streamWriter.Write(val.ToString(Formatting.Indented));
                streamWriter.WriteLine();
                streamWriter.Close();
            }
            catch
            {
                // Writes the snapshot back decoded as UTF-8 plus a line break and reports false;
                // an exception raised here is not caught.
                StreamWriter restoreWriter = new StreamWriter(file);
                restoreWriter.Write(new UTF8Encoding().GetString(bytes));
                restoreWriter.WriteLine();
                restoreWriter.Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same snapshot, merge and restore sequence as the int[] version.
        /// </summary>
        private static bool Save(string file, string valueName, string[] value)
        {
            byte[] bytes;
            using (FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
            {
                bytes = new byte[fileStream.Length];
                fileStream.Read(bytes, 0, bytes.Length);
                fileStream.Close();
            }
            string json = CreateJsonData(value).ToString(Formatting.Indented);
            try
            {
                StreamReader streamReader = new StreamReader(file, Encoding.GetEncoding("utf-8"));
                string text = streamReader.ReadToEnd();
                streamReader.Close();
                dynamic val = JObject.Parse(text);
                val[valueName] = JToken.Parse(json);
                StreamWriter streamWriter = new StreamWriter(file);
                streamWriter.Write(val.ToString(Formatting.Indented));
                streamWriter.WriteLine();
                streamWriter.Close();
            }
            catch
            {
                StreamWriter restoreWriter = new StreamWriter(file);
                restoreWriter.Write(new UTF8Encoding().GetString(bytes));
                restoreWriter.WriteLine();
                restoreWriter.Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same snapshot, merge and restore sequence as the int[] version.
        /// </summary>
        private static bool Save(string file, string valueName, double[] value)
        {
            byte[] bytes;
            using (FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
            {
                bytes = new byte[fileStream.Length];
                fileStream.Read(bytes, 0, bytes.Length);
                fileStream.Close();
            }
            string json = CreateJsonData(value).ToString(Formatting.Indented);
            try
            {
                StreamReader streamReader = new StreamReader(file, Encoding.GetEncoding("utf-8"));
                string text = streamReader.ReadToEnd();
                streamReader.Close();
                dynamic val = JObject.Parse(text);
                val[valueName] = JToken.Parse(json);
                StreamWriter streamWriter = new StreamWriter(file);
                streamWriter.Write(val.ToString(Formatting.Indented));
                streamWriter.WriteLine();
                streamWriter.Close();
            }
            catch
            {
                StreamWriter restoreWriter = new StreamWriter(file);
                restoreWriter.Write(new UTF8Encoding().GetString(bytes));
                restoreWriter.WriteLine();
                restoreWriter.Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds {"data": input}; CreateJsonData(3) gives {"data": 3}. The array overloads put a
        /// JSON array under the same key, e.g. {"data": [1, 2]}.
        /// </summary>
        private static JObject CreateJsonData(int input)
        {
            return new JObject(new JProperty("data", input));
        }

        private static JObject CreateJsonData(string input)
        {
            return new JObject(new JProperty("data", input));
        }

        private static JObject CreateJsonData(double input)
        {
            return new JObject(new JProperty("data", input));
        }

        private static JObject CreateJsonData(int[] input)
        {
            return new JObject(new JProperty("data", input));
        }

        private static JObject CreateJsonData(string[] input)
        {
            return new JObject(new JProperty("data", input));
        }

        private static JObject CreateJsonData(double[] input)
        {
            return new JObject(new JProperty("data", input));
        }
    }
}
