using System.Collections.Generic;
using System.ServiceModel;
using Entities;

namespace TodoListHost
{
    /// <summary>
    /// The actions are this namespace, the contract name and the operation name, as
    /// CustomClaimsAuthorizationManager checks them.
    /// </summary>
    [ServiceContract(Namespace = "http://claimsbasedwpf.codeplex.com/samples/2009/06")]
    public interface ITodoListService
    {
        [OperationContract]
        List<TodoItem> GetItems();

        /// <summary>
        /// Returns the item's ID, a new one if the item came without.
        /// </summary>
        [OperationContract]
        string CreateItem(TodoItem item);

        [OperationContract]
        void UpdateItem(TodoItem item);

        [OperationContract]
        void DeleteItem(string id);
    }
}
