/*
 * Builds a machine whose parts point back to it and prints what the flattener service returns for
 * that graph. It prints the plain flattened list, then each object with the parent and field it
 * was reached through. It then prints the text a collector callback appends to a shared ref
 * output, and the properties gathered for Machine. The FieldInfoLookup is replaced only at the
 * end, so all earlier calls run before that seeded lookup exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Velrato.Utils.Interfaces;

namespace Example
{
    public class Part
    {
        // declared here, so a Machine holds it only through its base class
        private Part owner;
        public string Name;

        public Part Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class Machine : Part
    {
        public List<Part> Parts = new List<Part>();
    }

    public static class Program
    {
        private static string Show(object o)
        {
            // The string test comes first so names print in quotes, and any IList<Part> prints a
            // fixed label; every other object uses ToString, which for a Part is its Name.
            return o == null ? "-" : o is string ? $"\"{o}\"" : o is IList<Part> ? "Parts list" : o.ToString();
        }

        public static void Main()
        {
            // The machine's own Owner is a separate part, so the graph also reaches outward from
            // the machine, not only into its Parts.
            var machine = new Machine { Name = "machine", Owner = new Part { Name = "factory" } };
            // each part points back to the machine: a cycle
            machine.Parts.Add(new Part { Name = "wheel", Owner = machine });
            machine.Parts.Add(new Part { Name = "engine", Owner = machine });

            IObjectHierarchyFlattenerService service = new ObjectHierarchyFlattenerService();

            Console.WriteLine("Flatten: " + string.Join(", ", service.Flatten(machine)));

            Console.WriteLine("ExtendedFlatten (object <- parent.field):");
            foreach (var entry in service.ExtendedFlatten(machine))
            {
                Console.WriteLine($"  {Show(entry.CurrentObject)} <- {Show(entry.ParentObject)}.{entry.ParentField?.Name ?? "-"}");
            } // foreach

            // A null current marks the parent itself, and a null field marks a collection item;
            // `output += string` on an object concatenates, so each call appends one line.
            delMetadataCollector collector = (object parent, object current, FieldInfo field, ref object output) =>
            {
                output += current == null ? $"  {Show(parent)} itself\n" : $"  {Show(parent)}.{field?.Name ?? "[item]"} = {Show(current)}\n";
            };
            // Starting from an empty string means the first append yields a string, which every
            // later call keeps extending.
            object collected = "";
            var flattened = service.Flatten(machine, collector, ref collected);
            Console.Write($"Flatten with a collector returned {flattened.Length} objects; the collector wrote:\n{collected}");

            // Each property is printed with its declaring type, so members inherited from Part
            // show as Part.Owner rather than Machine.Owner.
            Console.WriteLine("GetAllProperties(Machine): " + string.Join(", ", service.GetAllProperties(typeof(Machine)).Select(p => p.DeclaringType.Name + "." + p.Name)));

            // Only these fields are listed, so the walk is limited to Parts on the machine and
            // Name on a part.
            service.FieldInfoLookup = new Dictionary<Type, List<FieldInfo>>
            {
                [typeof(Machine)] = new List<FieldInfo> { typeof(Machine).GetField("Parts") },
                [typeof(Part)] = new List<FieldInfo> { typeof(Part).GetField("Name") },
            };
            Console.WriteLine("Flatten with a seeded FieldInfoLookup (Machine.Parts, Part.Name): " + string.Join(", ", service.Flatten(machine)));
        }
    }
}
