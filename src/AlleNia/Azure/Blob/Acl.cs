/*
 * A fixed set of named ACL values whose string form comes from ToString; the private constructor
 * limits instances to these static fields.
 */
namespace AlleNia.Azure.Blob
{
    public class Acl
    {
        private string acl;

        private Acl(string acl)
        {
            this.acl = acl;
        }

        public override string ToString()
        {
            return acl;
        }

        public static readonly Acl AuthenticatedRead = new Acl("authenticatedRead");
        public static readonly Acl BucketOwnerFullControl = new Acl("bucketOwnerFullControl");
        public static readonly Acl BucketOwnerRead = new Acl("bucketOwnerRead");
        /// <summary>
        /// Default and Private hold the same string but are separate instances, so reference
        /// equality tells them apart while ToString does not.
        /// </summary>
        public static readonly Acl Default = new Acl("private");
        public static readonly Acl Private = new Acl("private");
        public static readonly Acl ProjectPrivate = new Acl("projectPrivate");
        public static readonly Acl PublicRead = new Acl("publicRead");
    }
}
