using System;
using System.Collections.Generic;
using System.ServiceModel;
using Entities;

namespace TodoListHost
{
    /// <summary>
    /// Keeps the items in memory while the host runs.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class TodoListService : ITodoListService
    {
        List<TodoItem> items = new List<TodoItem>();

        public List<TodoItem> GetItems()
        {
            return this.items;
        }

        public string CreateItem(TodoItem item)
        {
            if (item.ID == null)
                item.ID = Guid.NewGuid().ToString();
            this.items.Add(item);
            return item.ID;
        }

        public void UpdateItem(TodoItem item)
        {
            // An unknown ID throws, and the caller gets a fault.
            this.items[this.items.FindIndex(x => x.ID == item.ID)] = item;
        }

        public void DeleteItem(string id)
        {
            this.items.RemoveAll(x => x.ID == id);
        }
    }
}
