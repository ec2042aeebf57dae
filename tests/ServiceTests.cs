/*
 * Runs against the live hosts, which the Hosts fixture starts once for this class: issuing tokens
 * for good and refused requests, and one item's life through three users with different
 * permissions.
 */
using System.ServiceModel;
using Entities;
using Xunit;

namespace Tests
{
    public class ServiceTests : IClassFixture<Hosts>
    {
        const string TodoList = "http://localhost:8000/TodoListService";

        [Fact]
        public void IssuesTokenForRegisteredAddressAndPathUnderIt()
        {
            Assert.Contains("EncryptedData", Hosts.Issue("Admin", "password", TodoList));
            Assert.Contains("EncryptedData", Hosts.Issue("Admin", "password", TodoList + "/items"));
        }

        [Theory]
        [InlineData("Admin", "wrong", TodoList, "Access is denied. Invalid password.")]
        [InlineData("admin", "password", TodoList, "Access is denied. Username does not exist.")]
        [InlineData("Admin", "password", "http://localhost:8002/Other", "Invalid relying party address: http://localhost:8002/Other")]
        [InlineData("Admin", "password", TodoList + "X", "Invalid relying party address: http://localhost:8000/TodoListServiceX")]
        [InlineData("Admin", "password", null, "AppliesTo must be supplied in the RST.")]
        public void RefusesTokenWithTheServicesMessage(string userName, string password, string appliesTo, string message)
        {
            FaultException fault = Assert.Throws<FaultException>(() => Hosts.Issue(userName, password, appliesTo));
            Assert.Equal(message, fault.Message);
        }

        [Fact]
        public void EachUserDoesWhatItsClaimsAllow()
        {
            string admin = Hosts.Issue("Admin", "password", TodoList);
            string user = Hosts.Issue("User", "password", TodoList);
            string guest = Hosts.Issue("Guest", "password", TodoList);
            TodoItem item = new TodoItem() { Title = "Write tests" };

            // The item goes without an ID, so the service makes one; it is kept for the update and
            // delete.
            item.ID = Hosts.Call(admin, s => s.CreateItem(item));
            Assert.NotNull(item.ID);
            item.Title = "Write more tests";
            Hosts.Call(user, s => { s.UpdateItem(item); return 0; });
            // Guest reads User's update to Admin's item because the service keeps one instance,
            // and so one list, while its host runs.
            Assert.Contains(Hosts.Call(guest, s => s.GetItems()), x => x.ID == item.ID && x.Title == "Write more tests");
            Assert.Equal("Access is denied.", Assert.Throws<FaultException>(() => Hosts.Call(guest, s => s.CreateItem(item))).Message);
            // User may update but not delete, and Guest may only read; both refusals arrive as the
            // inspector's "Access is denied." fault.
            Assert.Equal("Access is denied.", Assert.Throws<FaultException>(() => Hosts.Call(user, s => { s.DeleteItem(item.ID); return 0; })).Message);
            Hosts.Call(admin, s => { s.DeleteItem(item.ID); return 0; });
            Assert.DoesNotContain(Hosts.Call(admin, s => s.GetItems()), x => x.ID == item.ID);
        }
    }
}
