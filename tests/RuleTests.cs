using System;
using System.IO;
using System.IdentityModel.Tokens;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Entities;
using Microsoft.IdentityModel.Claims;
using RPSTS;
using TodoListHost;
using Xunit;

namespace Tests
{
    public class RuleTests
    {
        const string Permission = "http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/permission";
        /// <summary>
        /// Actions are this prefix, the service namespace and contract name, plus the operation
        /// name.
        /// </summary>
        const string Actions = "http://claimsbasedwpf.codeplex.com/samples/2009/06/ITodoListService/";

        [Fact]
        public void CertificateUtilRefusesUnknownSubject()
        {
            ApplicationException e = Assert.Throws<ApplicationException>(
                () => CertificateUtil.GetCertificate(StoreName.My, StoreLocation.LocalMachine, "CN=none.example"));
            Assert.Equal("No certificate was found for subject Name CN=none.example", e.Message);
        }

        [Fact]
        public void UserNameHandlerChecksThePasswordsInTheSettings()
        {
            CustomUserNameSecurityTokenHandler handler = new CustomUserNameSecurityTokenHandler();

            // Admin's password here is "changed" and "password" is refused, while the running
            // hosts in ServiceTests accept "password", so the result follows the settings of the
            // process the handler runs in.
            Assert.Equal("Admin", handler.ValidateToken(new UserNameSecurityToken("Admin", "changed"))[0].Name);
            SecurityException e = Assert.Throws<SecurityException>(() => handler.ValidateToken(new UserNameSecurityToken("Admin", "password")));
            Assert.Equal("Access is denied. Invalid password.", e.Message);
        }

        /// <summary>
        /// With only the read permission, GetItems on the exact address is granted; a trailing
        /// slash on the address or an unlisted action is refused.
        /// </summary>
        [Theory]
        [InlineData("http://localhost:8000/TodoListService", "GetItems", true)]
        [InlineData("http://localhost:8000/TodoListService/", "GetItems", false)]
        [InlineData("http://localhost:8000/TodoListService", "ArchiveItem", false)]
        public void AuthorizationManagerGrantsOnlyListedActionsOnItsAddress(string resource, string action, bool allowed)
        {
            // RoleClaimType is the permission type, so IsInRole counts the permission claim added
            // below as a role.
            ClaimsIdentity identity = new ClaimsIdentity("test") { RoleClaimType = Permission };
            identity.Claims.Add(new Claim(Permission, Permission + "/read"));
            ClaimsPrincipal principal = new ClaimsPrincipal(new ClaimsIdentityCollection() { identity });

            Assert.Equal(allowed, new CustomClaimsAuthorizationManager().CheckAccess(
                new AuthorizationContext(principal, resource, Actions + action)));
        }

        [Fact]
        public void TodoItemRequiresAllButItsId()
        {
            string xml = Write(new TodoItem() { ID = "1", Title = "Write tests" });

            // Dropping the ID element still reads and leaves ID null, while dropping Title throws,
            // so Title is required and ID is not.
            Assert.Null(Read(Regex.Replace(xml, "<ID>.*?</ID>", "")).ID);
            Assert.Throws<SerializationException>(() => Read(Regex.Replace(xml, "<Title>.*?</Title>", "")));
            Assert.Throws<SerializationException>(() => Write(new TodoItem() { Title = "Write tests", Priority = (PriorityFlag)7 }));
        }

        static string Write(TodoItem item)
        {
            StringWriter writer = new StringWriter();
            // Disposing the writer flushes it, so ToString after the using block sees the whole
            // XML.
            using (System.Xml.XmlWriter xml = System.Xml.XmlWriter.Create(writer))
            {
                new DataContractSerializer(typeof(TodoItem)).WriteObject(xml, item);
            }
            return writer.ToString();
        }

        static TodoItem Read(string xml)
        {
            return (TodoItem)new DataContractSerializer(typeof(TodoItem)).ReadObject(System.Xml.XmlReader.Create(new StringReader(xml)));
        }
    }
}
