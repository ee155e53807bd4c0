/*
 * Serves the item queue over HTTP: POST enqueues the bound request behind the Basic filter and
 * echoes the item with the activity id, controller and content held in the execution context; GET
 * lists all items.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using zenraLix.Api.Filters;
using zenraLix.Logging.Context;

namespace ExampleApi
{
    [Route("items")]
    public class ItemsController : ControllerBase
    {
        private readonly ItemQueue m_queue;

        public ItemsController(ItemQueue queue)
        {
            m_queue = queue;
        }

        [HttpPost]
        [ServiceFilter(typeof(BasicAuthenticationFilterAttribute))]
        public IActionResult Post([FromBody] ItemRequest request)
        {
            var item = m_queue.Enqueue(request);

            return Ok(new
            {
                Item = item,
                ActivityId = ExecutionContext.Get("ActivityId"),
                Controller = ExecutionContext.Get("Controller"),
                Content = ExecutionContext.Get("Content")
            });
        }

        [HttpGet]
        public IEnumerable<QueuedItem> Get()
        {
            return m_queue.Items;
        }
    }
}
