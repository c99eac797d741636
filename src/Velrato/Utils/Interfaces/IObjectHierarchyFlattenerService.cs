using System;
using System.Collections.Generic;
using System.Reflection;

namespace Velrato.Utils.Interfaces
{
    /// <summary>
    /// Called for each object met while flattening: the parent, the object reached from it (null
    /// for the parent itself) and the field it was reached through (null for a collection's item).
    /// </summary>
    public delegate void delMetadataCollector(object parent, object current, FieldInfo field, ref object output);

    public interface IObjectHierarchyFlattenerService
    {
        Dictionary<Type, List<FieldInfo>> FieldInfoLookup { get; set; }

        #region Flatteners

        List<ExtendMetadata> ExtendedFlatten(object o);
        object[] Flatten(object o, delMetadataCollector collector, ref object output);
        List<object> Flatten(object o);

        #endregion

        #region Reflection Methods

        PropertyInfo[] GetAllProperties(Type t);

        #endregion
    }
}
