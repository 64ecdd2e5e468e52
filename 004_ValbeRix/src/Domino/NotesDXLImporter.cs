/*
 * Wraps a DXL importer from either of two interop versions and forwards each option and the Import
 * call to whichever one it holds, checking the version 8 field before the version 6 one. Enum
 * options pass between the wrapper's DXLIMPORTOPTION and each interop's own enum by casting
 * through int, so members with the same meaning must share the same number in all three enums.
 * Once neither field is set, as after Dispose, every member throws ArgumentNullException. Options
 * are written straight to the inner importer, so they must be set before Import to affect it.
 */
using log4net;

namespace ValbeRix.Domino
{
    /// <summary>
    /// Wraps a DXL importer of either interface version; the newer one is used first. Options are
    /// converted between the wrapper's and the interop's enums by value.
    /// </summary>
    internal class NotesDXLImporter : System.IDisposable
    {
        /// <summary>
        /// Each constructor sets only one of these two fields; Dispose clears both.
        /// </summary>
        private Domino6.NotesDXLImporter _imp6;
        private Domino8.NotesDXLImporter _imp8;

        public NotesDXLImporter(Domino6.NotesDXLImporter imp)
        {
            _imp6 = imp;
        }

        public NotesDXLImporter(Domino8.NotesDXLImporter imp)
        {
            _imp8 = imp;
        }

        public bool ReplaceDbProperties
        {
            get
            {
                if (null != _imp8)
                    return _imp8.ReplaceDbProperties;
                else if (null != _imp6)
                    return _imp6.ReplaceDbProperties;
                else
                    throw new System.ArgumentNullException();
            }
            set
            {
                if (null != _imp8)
                    _imp8.ReplaceDbProperties = value;
                else if (null != _imp6)
                    _imp6.ReplaceDbProperties = value;
                else
                    throw new System.ArgumentNullException();
            }
        }

        public bool ReplicaRequiredForReplaceOrUpdate
        {
            get
            {
                if (null != _imp8)
                    return _imp8.ReplicaRequiredForReplaceOrUpdate;
                else if (null != _imp6)
                    return _imp6.ReplicaRequiredForReplaceOrUpdate;
                else
                    throw new System.ArgumentNullException();
            }
            set
            {
                if (null != _imp8)
                    _imp8.ReplicaRequiredForReplaceOrUpdate = value;
                else if (null != _imp6)
                    _imp6.ReplicaRequiredForReplaceOrUpdate = value;
                else
                    throw new System.ArgumentNullException();
            }
        }

        public DXLIMPORTOPTION DesignImportOption
        {
            get
            {
                // The cast goes through int, so an interop value of 2 becomes the wrapper member
                // numbered 2, whatever its name.
                if (null != _imp8)
                    return (DXLIMPORTOPTION)(int)_imp8.DesignImportOption;
                else if (null != _imp6)
                    return (DXLIMPORTOPTION)(int)_imp6.DesignImportOption;
                else
                    throw new System.ArgumentNullException();
            }
            set
            {
                // The setter converts the other way by number, so a wrapper value with no member
                // in the interop enum still passes as a plain number.
                if (null != _imp8)
                    _imp8.DesignImportOption = (Domino8.DXLIMPORTOPTION)(int)value;
                else if (null != _imp6)
                    _imp6.DesignImportOption = (Domino6.DXLIMPORTOPTION)(int)value;
                else
                    throw new System.ArgumentNullException();
            }
        }

        public DXLIMPORTOPTION ACLImportOption
        {
            get
            {
                if (null != _imp8)
                    return (DXLIMPORTOPTION)(int)_imp8.ACLImportOption;
                else if (null != _imp6)
                    return (DXLIMPORTOPTION)(int)_imp6.ACLImportOption;
                else
                    throw new System.ArgumentNullException();
            }
            set
            {
                if (null != _imp8)
                    _imp8.ACLImportOption = (Domino8.DXLIMPORTOPTION)(int)value;
                else if (null != _imp6)
                    _imp6.ACLImportOption = (Domino6.DXLIMPORTOPTION)(int)value;
                else
                    throw new System.ArgumentNullException();
            }
        }

        public DXLIMPORTOPTION DocumentImportOption
        {
            get
            {
                if (null != _imp8)
                    return (DXLIMPORTOPTION)(int)_imp8.DocumentImportOption;
                else if (null != _imp6)
                    return (DXLIMPORTOPTION)(int)_imp6.DocumentImportOption;
                else
                    throw new System.ArgumentNullException();
            }
            set
            {
                if (null != _imp8)
                    _imp8.DocumentImportOption = (Domino8.DXLIMPORTOPTION)(int)value;
                else if (null != _imp6)
                    _imp6.DocumentImportOption = (Domino6.DXLIMPORTOPTION)(int)value;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// Imports the DXL text into the database.
        /// </summary>
        public void Import(string dxl, NotesDatabase db)
        {
            // Only the inner database of the same version as this importer is passed, so the
            // NotesDatabase should wrap that same version. A null db throws NullReferenceException
            // here.
            if (null != _imp8)
                _imp8.Import(dxl, db.Db8);
            else if (null != _imp6)
                _imp6.Import(dxl, db.Db6);
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// A second call does nothing, because both fields are already null, and any later member
        /// call throws ArgumentNullException.
        /// </summary>
        public void Dispose()
        {
            // ReleaseComObject is called only for real COM objects, so a plain .NET object in the
            // field is dropped without being released.
            if (null != _imp8)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_imp8)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_imp8);
            // The field is cleared even when no release happened, so the wrapper counts as
            // disposed either way.
            _imp8 = null;
            if (null != _imp6)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_imp6)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_imp6);
            _imp6 = null;
        }
    }
}
