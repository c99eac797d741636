using System.Reflection;

namespace Velrato.Utils.Interfaces
{
    /// <summary>
    /// An object met while flattening, with the parent and the field it was reached through
    /// (both null where it was not reached through a field).
    /// </summary>
    public class ExtendMetadata
    {
        public object CurrentObject { get; set; }
        public object ParentObject { get; set; }
        public FieldInfo ParentField { get; set; }
    }
}
