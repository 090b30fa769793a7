/*
 * Defines a titled naming scheme with a command to apply it, and an observable collection whose
 * Any property reports whether it holds items.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace PRIRORA.DisplayUtils
{
    public class NamingScheme : System.IEquatable<NamingScheme>
    {
        public string Title { get => m_title; set { m_title = value; } }

        public ICommand Apply { get; set; }

        public bool Equals(NamingScheme other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(other, this))
            {
                return true;
            }

            // Two schemes are equal when their titles match by ordinal comparison; the Apply
            // command plays no part.
            return string.Equals(Title, other.Title, System.StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as NamingScheme);
        }

        public override int GetHashCode()
        {
            // The hash comes from the title alone, in line with Equals.
            return m_title.GetHashCode();
        }

        private string m_title = string.Empty;
    }

    public class NamingSchemeCollection : ObservableCollection<NamingScheme>
    {
        public NamingSchemeCollection() { }
        /// <summary>
        /// Sets the field directly, so building from a non-empty sequence raises no change
        /// notification for Any.
        /// </summary>
        public NamingSchemeCollection(System.Collections.Generic.IEnumerable<NamingScheme> collection) : base(collection) { m_any = Count != 0; }

        public bool Any
        {
            get => m_any;
            private set
            {
                if (value == m_any) return;
                m_any = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Any)));
            }
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            // Recomputed after every change. The setter raises PropertyChanged only when the value
            // flips, such as on the first Add or when the last item is removed.
            Any = Count != 0;
        }

        private bool m_any;
    }
}
