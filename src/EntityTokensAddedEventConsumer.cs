/*
 * Adds this plugin's token to nopCommerce message templates. The store event supplies its value as
 * a link built from the store URL, and the additional-tokens event registers its name so templates
 * can offer it.
 */
using Nop.Core.Domain.Messages;
using Nop.Core.Domain.Stores;
using Nop.Services.Events;
using Nop.Services.Messages;

namespace MelveVo.Plugin.Misc.CheckOrderStatus;

public class EntityTokensAddedEventConsumer :   IConsumer<EntityTokensAddedEvent<Store>>,

                                      IConsumer<AdditionalTokensAddedEvent>
{
    public Task HandleEventAsync(EntityTokensAddedEvent<Store> eventMessage)
    {
        // The final true argument marks the value as never HTML-encoded, so the anchor tag renders
        // as a link.
        eventMessage.Tokens.Add(new Token(PluginLog.SystemName2, string.Format(@"<a href=""{0}"">test API</a>", eventMessage.Entity.Url), true));
        return Task.CompletedTask;
    }

    public Task HandleEventAsync(AdditionalTokensAddedEvent eventMessage)
    {
        eventMessage.AddTokens(PluginLog.SystemName2);
        return Task.CompletedTask;
    }
}
