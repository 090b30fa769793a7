/*
 * Declares one callback that receives the serializer as an untyped object.
 */
namespace PRIRORA.UtilsLib
{
    public interface IXmlDeserializationCallback
    {
        void OnXmlDeserialization(object serializer);
    }
}
