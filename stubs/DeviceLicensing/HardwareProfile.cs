// Stand-in for the outside hardware-profile container used by DeviceLicensing.MachineLicense (not in
// this project): named records of (name, value, unit) fields, written out as text lines.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DeviceLicensing {
    internal sealed class ItemSequence {
        internal readonly string Name;
        internal readonly List<string[]> Fields = new List<string[]>();
        public ItemSequence(string name) { Name = name; }
        public void AddField(string name, string value, string unit) { Fields.Add(new[] { name, value, unit }); }
    }

    internal sealed class EntryList : List<ItemSequence> { }

    internal sealed class ArchiveReader {
        private readonly EntryList entries = new EntryList();
        public EntryList Entries() { return entries; }
        public void Save(TextWriter writer) {
            foreach (ItemSequence item in entries)
                foreach (string[] field in item.Fields)
                    writer.WriteLine(item.Name + "\t" + string.Join("\t", field));
            writer.Flush();
        }
    }

    internal static class ProfileSerializer {
        public static byte[] Serialize(ArchiveReader profile) {
            StringWriter writer = new StringWriter();
            profile.Save(writer);
            return Encoding.UTF8.GetBytes(writer.ToString());
        }
    }
}
