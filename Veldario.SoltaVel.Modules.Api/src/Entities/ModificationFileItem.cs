using System.Collections.Generic;
using System.Linq;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
    /// <summary>
    /// Holds the modifications made to one record.
    /// </summary>
    public class ModificationFileItem
    {
        private string fullRecId;
        private List<Modification> modifications;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ModificationFileItem" /> class.
        /// </summary>
        public ModificationFileItem()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ModificationFileItem" /> class.
        /// </summary>
        /// <param name="fullRecId">The full record identifier.</param>
        public ModificationFileItem(string fullRecId)
        {
            this.fullRecId = fullRecId;
        }

        /// <summary>
        ///     Gets the modifications.
        /// </summary>
        public List<Modification> Modifications
        {
            // The list is created on first access, so this getter never returns null.
            get { return modifications ?? (modifications = new List<Modification>()); }

        }

        public string DefaultText { get; set; }

        /// <summary>
        ///     Gets or sets the full record identifier.
        /// </summary>
        public string FullRecId
        {
            get { return fullRecId; }
            set
            {
                // The identifier can be set only once. Assigning the same value again does
                // nothing.
                if (fullRecId != value)
                {
                    // Replacing an identifier that is already set throws
                    // InvalidOperationException. Setting it to null after it has a value throws as
                    // well.
                    if (fullRecId != null) { throw new System.InvalidOperationException(); }
                    fullRecId = value;
                }
            }
        }

        public string Title { get; set; }

        /// <summary>
        ///     Gets a value indicating whether this instance has modifications.
        /// </summary>
        public bool HasModifications
        {
            get
            {
                // Checks the field rather than the property, so asking this question does not
                // create the list.
                if (modifications == null) return false;
                return modifications.Any();
            }
        }

        public void Add(Modification modification)
        {
            Modifications.Add(modification);
        }


    }
}
