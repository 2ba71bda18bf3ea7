namespace IxmeNia.Common
{
    public static partial class JsonData
    {
    }
}
