// Stand-in for the RenleRa JSON sample's JNObjectType: which model an item is.
namespace RenleRa.Json.Examples
{
    public enum JNObjectType
    {
        BaseClass,
        SubClass
    }
}
