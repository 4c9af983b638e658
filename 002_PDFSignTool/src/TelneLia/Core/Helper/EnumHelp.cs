using System.ComponentModel;

namespace TelneLia.Core.Helper
{
    public static class EnumHelp
    {
        public static List<T> GetAllEnumValues<T>() where T : struct, Enum
        {
            return Enum.GetValues<T>().ToList();
        }

        /// <summary>The value's [Description] text, else its name.</summary>
        public static string Description(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute;
            return attribute?.Description ?? value.ToString();
        }
    }
}
