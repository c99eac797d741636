using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Velrato.Utils.Interfaces;

namespace Utils
{
    public class HieararchyFlattener
    {
        private List<ExtendMetadata> _ExtendedFlattenedList;
        private List<object> _FlattenedList;
        // just a little tron joke there
        private static BindingFlags TraceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy | BindingFlags.GetField;
        public Dictionary<Type, List<FieldInfo>> FieldInfoLookup { get; set; }



        #region Interface Implementation

        public List<object> Flatten(object o)
        {
            if (FieldInfoLookup == null)
            {
                FieldInfoLookup = new Dictionary<Type, List<FieldInfo>>();
            } // if
            // Both lists are rebuilt on every call, so results from an earlier call are not
            // carried over.
            _FlattenedList = new List<object>();
            _ExtendedFlattenedList = new List<ExtendMetadata>();
            var oo = new object();
            process(o, null, ref oo);
            return _FlattenedList;
        }

        public List<ExtendMetadata> ExtendedFlatten(object o)
        {
            if (FieldInfoLookup == null)
            {
                FieldInfoLookup = new Dictionary<Type, List<FieldInfo>>();
            } // if
            _FlattenedList = new List<object>();
            _ExtendedFlattenedList = new List<ExtendMetadata>();
            var oo = new object();
            process(o, null, ref oo);
            return _ExtendedFlattenedList;
        }

        public object[] Flatten(object o, delMetadataCollector collector, ref object output)
        {
            if (FieldInfoLookup == null)
            {
                FieldInfoLookup = new Dictionary<Type, List<FieldInfo>>();
            } // if
            _FlattenedList = new List<object>();
            _ExtendedFlattenedList = new List<ExtendMetadata>();
            process(o, collector, ref output);
            object[] flattenedList = _FlattenedList.ToArray();
            _FlattenedList.Clear();
            return flattenedList;
        }

        #endregion



        private void process(
                                object o,
                                delMetadataCollector collector,
                                ref object output
                            )
        {
            // null and objects we have already seen then return
            if (o == null || _FlattenedList.Contains(o))
            {
                return;
            } // if

            // get the type only once
            var ot = o.GetType();
            FillFieldInfoLookup(ot);

            // if it is a collection, process each of its items
            if (o is IEnumerable)
            {
                foreach (object os in (o as IEnumerable))
                {
                    // Null items are skipped before the collector is called, so the collector
                    // never receives a null item.
                    if (os != null)
                    {
                        if (collector != null)
                        {
                            collector(o, os, null, ref output);
                        } // if

                        process(os, collector, ref output);
                    } // if
                } // foreach
                
                // Returning here keeps a collection from also being treated as an ordinary object
                // below.
                return;
            } // if
            
            // Added before its fields are walked, so a cycle back to this object stops at the
            // seen-check.
            _FlattenedList.Add(o);
            _ExtendedFlattenedList.Add(new ExtendMetadata { CurrentObject = o });

            if (collector != null)
            {
                collector(o, null, null, ref output);
            } // if

            // iterate those fields
            foreach (var fi in FieldInfoLookup[ot])
            {
                object od = fi.GetValue(o);
                if (od == null)
                {
                    continue;
                } // if

                // if the field is an EventHandler, no need to dig through the information
                if ((od is EventHandler) || (od is Delegate))
                {
                    continue;
                } // if

                // set our metadata
                _ExtendedFlattenedList.Add(new ExtendMetadata { CurrentObject = od, ParentObject = o, ParentField = fi});

                if (collector != null)
                {
                    collector(o, od, fi, ref output);
                } // if
                
                // if the field is a class, recurse into it
                if ((od != null) && (!od.GetType().IsPrimitive) && (!od.GetType().IsValueType) && (od.GetType() != typeof(string)))
                {
                    process(od, collector, ref output);    
                } // if

            } // foreach

        }


        private void FillFieldInfoLookup(Type t)
        {
            // The first call for a type fills its field list; later calls reuse it until the
            // lookup is replaced.
            if (FieldInfoLookup.ContainsKey(t) == false)
            {
                FieldInfoLookup[t] = new List<FieldInfo>();
                var typeForInspection = t;
                // Walks the type and each base type up to object, so private fields of base types
                // are cached too; fields that several levels return can appear more than once.
                while (typeForInspection != null)
                {
                    // grab all the fields
                    FieldInfo[] fieldInfoArr = typeForInspection.GetFields(TraceFields);
                    for (int i = 0; i < fieldInfoArr.Length; i++)
                    {
                        var fi = fieldInfoArr[i];
                        // we don't want event handlers
                        if ((typeof(EventHandler).IsAssignableFrom(fi.FieldType)) || (typeof(Delegate).IsAssignableFrom(fi.FieldType)))
                        {
                            continue;
                        } // if

                        FieldInfoLookup[t].Add(fi);
                    } // for

                    typeForInspection = typeForInspection.BaseType;
                }
            } // if
        }

        public static PropertyInfo[] GetAllProperties(Type t)
        {
            var properties = new List<PropertyInfo>(); 
            
            var typeForInspection = t;
            // Walks the type and each base type up to object; members that several levels return
            // can appear more than once.
            while (typeForInspection != null)
            {
                // grab all the properties
                var propertiesFromType = typeForInspection.GetProperties(TraceFields);

                for (int i = 0; i < propertiesFromType.Length; i++)
                {
                    var pi = propertiesFromType[i];
                    
                    properties.Add(pi);
                } // for

                // now walk the inheritance hierarchy downwards
                typeForInspection = typeForInspection.BaseType;
            }

            return properties.ToArray();
        }

    }
}
