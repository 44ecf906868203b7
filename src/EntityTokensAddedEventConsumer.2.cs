using Nop.Core.Domain.Messages;
using Nop.Core.Domain.Stores;
using Nop.Services.Events;
using Nop.Services.Messages;

namespace MelveVo.Plugin.Misc.CheckOrderStatus
{
    /// <summary>
    /// Represents consumer which adding tokens
    /// </summary>
    public class EntityTokensAddedEventConsumer :
        IConsumer<EntityTokensAddedEvent<Store, Token>>,
        IConsumer<AdditionalTokensAddedEvent>
    {
        /// <summary>
        /// Handle entity tokens added event
        /// </summary>
        /// <param name="eventMessage">Event message</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public async Task HandleEventAsync(EntityTokensAddedEvent<Store, Token> eventMessage)
        {
            eventMessage.Tokens.Add(new Token("Custom.ZENDATRACheckOrderStatusUrl", string.Format("{0}/checkorderstatus", eventMessage.Entity.Url), true));
        }

        /// <summary>
        /// Handle additional tokens added event
        /// </summary>
        /// <param name="eventMessage">Event message</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public async Task HandleEventAsync(AdditionalTokensAddedEvent eventMessage)
        {
            eventMessage.AddTokens(new[]
            {
                "Custom.ZENDATRACheckOrderStatusUrl"
            });
        }
    }
}
