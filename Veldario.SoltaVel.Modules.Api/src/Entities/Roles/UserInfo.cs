/*
 * Describes a user identified by an X.509 certificate. The certificate constructor parses CN, O, E
 * and L from the subject into UserName, Organisation, Email and ContactInfo, and uses the
 * thumbprint as RecId. CertificateRawData rebuilds the certificate from bytes and resets RecId the
 * same way. RecId can be set once. Equality compares the four text fields and the certificate, but
 * not RecId or Role.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Veldario.SoltaVel.Modules.Api.Entities.Roles
{
    public class UserInfo
    {
        private string recId;
        private X509Certificate2 certificate;

        public UserInfo()
        {
        }

        public UserInfo(X509Certificate2 certificate)
        {
            // Debug.Assert is checked only in debug builds; otherwise a null certificate throws at
            // certificate.Subject.
            System.Diagnostics.Debug.Assert(certificate != null);
            this.certificate = certificate;
            ParseSubjectName(certificate.Subject);
            RecId = certificate.Thumbprint;
        }

        public string RecId
        {
            get => recId;
            // Assigning the current value does nothing, and a first value is stored. Any other
            // change after that throws, including a CertificateRawData assignment with a different
            // certificate.
            set
            {
                if (recId != value)
                {
                    if (recId != null) throw new InvalidOperationException("Нельзя менять RecId на ходу");
                    recId = value;
                }
            }
        }

        public string UserName { get; set; }

        public string Email { get; set; }

        public string Organisation { get; set; }

        public string ContactInfo { get; set; }

        public byte[] CertificateRawData
        {
            // Needs a certificate from the certificate constructor or from this setter. After the
            // parameterless constructor the field is null and reading throws
            // NullReferenceException.
            get { return certificate.RawData; }
            set
            {
                certificate = new X509Certificate2(value);
                RecId = certificate.Thumbprint;
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public X509Certificate2 Certificate => certificate;

        public UserRole Role { get; set; }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(UserName)) return "???";
            if (string.IsNullOrEmpty(Email)) return UserName;
            return $"{UserName} <{Email}>";
        }

        private void ParseSubjectName(string subjectName)
        {
            // Example: "CN=Test User, O=Org, L=City" splits on commas and then each part on '='.
            // Keys are trimmed and upper-cased, giving UserName "Test User", Organisation "Org"
            // and ContactInfo "City". Parts without '=' or with an empty value are skipped, a
            // repeated key keeps its last value, and only the text between the first and second
            // '=' is kept.
            foreach (var part in subjectName.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries))
            {
                var keyValue = part.Split(new[] {'='}, StringSplitOptions.RemoveEmptyEntries);
                if (keyValue.Length <= 1) continue;
                if (keyValue[0].Trim().ToUpper() == "CN")
                {
                    UserName = keyValue[1].Trim();
                }
                else if (keyValue[0].Trim().ToUpper() == "O")
                {
                    Organisation = keyValue[1].Trim();
                }
                else if (keyValue[0].Trim().ToUpper() == "E")
                {
                    Email = keyValue[1].Trim();
                }
                else if (keyValue[0].Trim().ToUpper() == "L")
                {
                    ContactInfo = keyValue[1].Trim();
                }
            }
        }
        
        protected bool Equals(UserInfo other)
        {
            return 
                string.Equals(UserName, other.UserName) && 
                string.Equals(Email, other.Email) && 
                string.Equals(Organisation, other.Organisation) && 
                string.Equals(ContactInfo, other.ContactInfo) && 
                Equals(certificate, other.certificate);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same type, so a subclass instance never equals a base instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((UserInfo) obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply by 397 wrap on overflow instead of throwing; the fields
            // are the same ones Equals compares.
            unchecked
            {
                var hashCode = (UserName != null ? UserName.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Email != null ? Email.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Organisation != null ? Organisation.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (ContactInfo != null ? ContactInfo.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (certificate != null ? certificate.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
