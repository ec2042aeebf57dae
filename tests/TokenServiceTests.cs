using System;
using System.ServiceModel;
using System.Security.Cryptography.X509Certificates;
using RPSTS;
using Xunit;

namespace Tests
{
    public class TokenServiceTests : IClassFixture<Hosts>
    {
        [Fact]
        public void IssuesTokenForRegisteredAddressAndPathUnderIt()
        {
            Assert.Contains("EncryptedData", Hosts.Issue("Admin", "password", "http://localhost:8000/TodoListService"));
            Assert.Contains("EncryptedData", Hosts.Issue("Admin", "password", "http://localhost:8000/TodoListService/items"));
        }

        [Theory]
        [InlineData("Admin", "wrong", "http://localhost:8000/TodoListService", "Access is denied. Invalid password.")]
        [InlineData("admin", "password", "http://localhost:8000/TodoListService", "Access is denied. Username does not exist.")]
        [InlineData("Admin", "password", "http://localhost:8002/Other", "Invalid relying party address: http://localhost:8002/Other")]
        [InlineData("Admin", "password", "http://localhost:8000/TodoListServiceX", "Invalid relying party address: http://localhost:8000/TodoListServiceX")]
        [InlineData("Admin", "password", null, "AppliesTo must be supplied in the RST.")]
        public void RefusesWithTheServicesMessage(string userName, string password, string appliesTo, string message)
        {
            FaultException fault = Assert.Throws<FaultException>(() => Hosts.Issue(userName, password, appliesTo));
            Assert.Equal(message, fault.Message);
        }

        [Fact]
        public void CertificateUtilRefusesUnknownSubject()
        {
            ApplicationException e = Assert.Throws<ApplicationException>(
                () => CertificateUtil.GetCertificate(StoreName.My, StoreLocation.LocalMachine, "CN=none.example"));
            Assert.Equal("No certificate was found for subject Name CN=none.example", e.Message);
        }
    }
}
