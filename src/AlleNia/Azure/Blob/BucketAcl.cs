namespace AlleNia.Azure.Blob
{
    /// <summary>
    /// Provides the public access level of an <see cref="AzureBucket"/>
    /// </summary>
    /// <remarks>BucketAcls control anonymous access to your buckets.</remarks>
    public class BucketAcl
    {
        private string acl;

        /// <summary>
        /// The private constructor limits instances to the static fields below, so the access level
        /// can only be one of these values.
        /// </summary>
        private BucketAcl(string acl)
        {
            this.acl = acl;
        }
        /// <summary>
        /// No public access, only the owner of the bucket has rights
        /// </summary>
        public static readonly BucketAcl Default = null;

        /// <summary>
        /// Public container access, clients can list and read blobs inside container without authentication
        /// </summary>
        public static readonly BucketAcl PublicFull = new BucketAcl("container");
        /// <summary>
        /// Public read-only access provides read only access to blobs within public read-only container without credential
        /// </summary>
        public static readonly BucketAcl PublicRead = new BucketAcl("blob");

        /// <summary>
        /// Returns the raw access string passed to the constructor. Default is a null reference, so
        /// callers must check for null before calling this.
        /// </summary>
        override public string ToString()
        {
            return acl;
        }
    }
}
