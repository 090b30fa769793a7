/*
 * Declares an empty sealed attribute class in Microsoft.CodeAnalysis that can serve as a marker.
 */
namespace Microsoft.CodeAnalysis
{
    sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
