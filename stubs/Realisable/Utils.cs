// Stand-in for the host platform's SDK: its configuration, resource, conversion and trace
// utilities, and the connector settings it stores. Only what the connector calls.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Realisable.Utils
{
    public static class ResourceHelper
    {
        public static Stream GetEmbeddedResource(string name, Assembly assembly)
        {
            return assembly.GetManifestResourceStream(name);
        }
    }

    /// <summary>
    /// The host's configuration settings; this stand-in reads them from the process's environment
    /// variables.
    /// </summary>
    public static class ConfigurationUtil
    {
        public static bool HasConfigSetting(string name)
        {
            return Environment.GetEnvironmentVariable(name) != null;
        }

        public static string ConfigurationSetting(string name)
        {
            return Environment.GetEnvironmentVariable(name);
        }
    }
}

namespace Realisable.Utils.DTO
{
    /// <summary>
    /// A system connector's settings as the host stores them.
    /// </summary>
    public class SystemConnectorDTO
    {
        public int SystemId { get; set; }

        public string Company { get; set; }

        public string Password { get; set; }
    }
}

namespace Realisable.Log
{
    public static class Converter
    {
        /// <summary>
        /// Converts the text to T, an enum by its name; text that does not convert throws.
        /// </summary>
        public static T ConvertTo<T>(string value)
        {
            if (typeof(T).IsEnum)
                return (T)Enum.Parse(typeof(T), value);
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public static class TraceUtility
    {
        /// <summary>
        /// Appends the line to the trace file.
        /// </summary>
        public static void WriteToTrace(string fileName, string line)
        {
            File.AppendAllText(fileName, line + Environment.NewLine);
        }
    }
}
