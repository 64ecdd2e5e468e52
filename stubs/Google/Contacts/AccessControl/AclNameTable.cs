// Stand-in for the GData contacts client (Google.GData.AccessControl) and Google's contacts server.
// The program only names this namespace in a `using` directive; nothing in it is called.
namespace Google.GData.AccessControl
{
    /// <summary>XML namespace of the GData access control lists.</summary>
    public static class AclNameTable
    {
        public const string gAclNamespace = "http://schemas.google.com/acl/2007";
        public const string gAclPrefix = "gAcl";
    }
}
