// Stand-in for the RenleRa JSON sample's JNSimpleObjectModel: the base model of the polymorphism sample.
using System.Collections.Generic;

namespace RenleRa.Json.Examples
{
    public class JNSimpleObjectModel
    {
        public int IntValue { get; set; }
        public float FloatValue { get; set; }
        public string StringValue { get; set; }
        public List<int> IntList { get; set; }
        public JNObjectType ObjectType { get; set; }
    }
}
