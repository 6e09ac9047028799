// Stand-in for the RenleRa JSON sample's JNSubClassModel: the derived model of the polymorphism sample.
namespace RenleRa.Json.Examples
{
    public class JNSubClassModel : JNSimpleObjectModel
    {
        public string SubClassStringValue { get; set; }
    }
}
