using System.Text;
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik
{
    /// <summary> A delegate for a function that executes the Init functionality for a particular type. </summary>
    /// <param name="parameters"> The init parameters. </param>
    public delegate void InitElementImpl(InitParameters parameters);

    /// <summary> An interface that allows defining an object that is able to perform init on a property setter. </summary>
    public interface IPerformsInit
    {
        /// <summary> Gets the name. </summary>
        /// <value> The name. </value>
        string Name { get; }

        ///<summary> Performs the specific initialisation. </summary>
        ///<param name="parameters"> The init parameters. </param>
        void PerformInit(InitParameters parameters);

        /// <summary> Simple minded way to provide a debug output of the init performers. </summary>
        void Print(StringBuilder stringBuilder, string prefix = "");
    }

    /// <summary>
    /// Normal value types (custom or standard library are handled by default code regardless of the size of their control
    /// and function dictionaries. However if you have a larger structure that is used elsewhere and don't want to have to deal
    /// with default location assignment, implement this interface on that structure. It provides the number of dictionary entries
    /// so the Init processing can calculate assigner entries properly.
    /// </summary>
    public interface IReportsAssignerDictionarySizes
    {
        /// <summary>
        /// This is the number of control dictionary entries the structure occupies; init uses it to
        /// place assigner entries.
        /// </summary>
        int GetControlDictionarySize();

        /// <summary>
        /// This is the number of function dictionary entries the structure occupies, used in the
        /// same way.
        /// </summary>
        int GetFunctionDictionarySize();
    }
}
