/*
 * Holds one grid row for a backed-up contact: its lookup key, whether it is pre-checked, and its
 * display name.
 */
namespace IxleVio
{
    public class GridContact
    {
        private string _path;
        private bool _cbColumn;
        private string _contactColumn;

        public string Path { get => _path; set => _path = value; }
        public bool CbColumn { get => _cbColumn; set => _cbColumn = value; }
        public string ContactColumn { get => _contactColumn; set => _contactColumn = value; }
    }
}
