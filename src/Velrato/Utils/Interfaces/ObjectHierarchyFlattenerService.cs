/*
 * Wraps one HieararchyFlattener, created in the constructor, and forwards every flatten and
 * reflection call to it. Because calls share that instance, its cached field lists carry over from
 * one call to the next.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Velrato.Services.Interfaces;
using Utils;

namespace Velrato.Utils.Interfaces
{
    public class ObjectHierarchyFlattenerService : Service, IObjectHierarchyFlattenerService
    {
        public HieararchyFlattener HieararchyFlattener { get; set; }

        /// <summary>
        /// Setting this replaces the wrapped flattener's field cache; setting null makes the next
        /// flatten start a new empty cache.
        /// </summary>
        public Dictionary<Type, List<FieldInfo>> FieldInfoLookup
        {
            get { return HieararchyFlattener.FieldInfoLookup; }
            set { HieararchyFlattener.FieldInfoLookup = value; }
        }

        public ObjectHierarchyFlattenerService()
        {
            HieararchyFlattener = new HieararchyFlattener();
        }

        #region Flatteners

        public List<ExtendMetadata> ExtendedFlatten(object o)
        {
            return HieararchyFlattener.ExtendedFlatten(o);
        }

        public object[] Flatten(object o, delMetadataCollector collector, ref object output)
        {
            return HieararchyFlattener.Flatten(o, collector, ref output);
        }

        public List<object> Flatten(object o)
        {
            return HieararchyFlattener.Flatten(o);
        }

        #endregion

        #region Reflection Methods

        public PropertyInfo[] GetAllProperties(Type t)
        {
            // This resolves to the static method, so it ignores the wrapped instance and its
            // cache.
            return HieararchyFlattener.GetAllProperties(t);
        }

        #endregion
    }
}
