/*
 * Covers the public order-lookup page and the IsCustomerOrderAsync order extension behind it.
 * LookUpAsync fetches the page for its antiforgery token and posts the lookup form back to the
 * same URL. The request goes through PostAndReadAsync, which asserts a 200 response, so results
 * and refusals alike are rendered into the returned page. Orders such as 1001, 1002 and 1003 and
 * their contact details come from the test host's seeded data.
 */
using System.Net;
using MelveVo.Plugin.Misc.CheckOrderStatus.Services;
using Nop.Data;

namespace CheckOrderStatus.Tests;

public class CheckOrderTests
{
    private const string Page = "/checkorderstatus";
    private const string NotFound = "No order was found for this order number and e-mail or phone number.";

    /// <summary>
    /// The captcha defaults to "answer", which lets guest lookups through; passing an empty string
    /// tests the captcha rejection.
    /// </summary>
    private static Task<string> LookUpAsync(Site site, string number, string emailOrPhone, string captcha = "answer") =>
        site.PostAndReadAsync(Page, Page, ("CustomOrderNumber", number), ("PhoneOrEmail", emailOrPhone), ("captcha", captcha), ("send-order", ""));

    [Fact]
    public async Task Page_GuestGetsCaptcha_SignedInCustomerGetsEmailAndNoCaptcha()
    {
        using (var guest = new Site())
        {
            var page = await guest.GetAsync(Page);
            Assert.Contains("name=\"captcha\"", page);
            Assert.Contains("name=\"send-order\"", page);
        }

        using var customer = new Site("jane@example.com");
        var form = await customer.GetAsync(Page);
        Assert.Contains("type=\"text\" id=\"PhoneOrEmail\" name=\"PhoneOrEmail\" value=\"jane@example.com\"", form);
        Assert.DoesNotContain("name=\"captcha\"", form);
    }

    [Fact]
    public async Task Page_WhenDisabled_RedirectsToHomePage()
    {
        using var site = new Site("admin@example.com");
        // Saving with no fields unticks Enabled, which switches the plug-in off.
        await site.SaveConfigureAsync();
        var response = await site.Client.GetAsync(Page);
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.Equal("/", response.Headers.Location?.OriginalString);
    }

    [Fact]
    public async Task LookUp_ByNumberAndEmail_ShowsStatusShipmentsAndTrackingLink()
    {
        using var site = new Site();
        // The padded number and the padded, mixed-case e-mail still find the order, so both inputs
        // are trimmed and the e-mail is matched without regard to case.
        var page = await LookUpAsync(site, " 1001 ", " John@Example.com ");
        Assert.Contains("<span class=\"order-number\">1001</span>", page);
        Assert.Contains("<span class=\"order-status\">Processing</span>", page);
        Assert.Contains("<span class=\"shipping-status\">Shipped</span>", page);
        Assert.Contains("<a class=\"tracking\" href=\"https://tracking.example/track?number=TRK123456\">", page);
        Assert.DoesNotContain("own-order", page);
    }

    [Fact]
    public async Task LookUp_Refusals()
    {
        using var site = new Site();
        // A contact that does not match, an unknown number and another order's number all give the
        // same message, so the reply does not reveal which part was wrong.
        Assert.Contains(NotFound, await LookUpAsync(site, "1001", "jane.billing@example.com"));
        Assert.Contains(NotFound, await LookUpAsync(site, "9999", "john@example.com"));
        Assert.Contains(NotFound, await LookUpAsync(site, "1003", "john@example.com"));

        // Empty fields give one message per field, and no lookup result is rendered.
        var empty = await LookUpAsync(site, "", "");
        Assert.Contains("Please enter the order number.", empty);
        Assert.Contains("Please enter the e-mail or phone number.", empty);
        Assert.DoesNotContain(NotFound, empty);

        // An empty captcha answer blocks the lookup, so no order status is shown.
        var noCaptcha = await LookUpAsync(site, "1001", "john@example.com", "");
        Assert.Contains("The captcha answer is not valid.", noCaptcha);
        Assert.DoesNotContain("class=\"order-status\"", noCaptcha);
    }

    [Fact]
    public async Task LookUp_SignedInCustomer_FindsOwnOrderByNumberAlone()
    {
        using var site = new Site("jane@example.com");
        // A signed-in customer needs no captcha and finds their own order marked as such; another
        // customer's order number gives the not-found message.
        var page = await LookUpAsync(site, "1002", "jane@example.com", "");
        Assert.Contains("<span class=\"order-number\">1002</span>", page);
        Assert.Contains("class=\"own-order\"", page);
        Assert.Contains(NotFound, await LookUpAsync(site, "1001", "jane@example.com", ""));
    }

    /// <summary>
    /// Cases for order 1001: the matching e-mails and phones also succeed when padded or upper
    /// case, while other contacts and whitespace-only input never match.
    /// </summary>
    [Theory]
    [InlineData("john@example.com", true)]
    [InlineData(" DELIVERY@example.com ", true)]
    [InlineData("+1 555 0100", true)]
    [InlineData(" +1 555 0199", true)]
    [InlineData("jane.billing@example.com", false)]
    [InlineData("+1 555 0200", false)]
    [InlineData(" ", false)]
    public async Task IsCustomerOrder_MatchesBillingOrShippingEmailOrPhone(string emailOrPhone, bool expected)
    {
        using var site = new Site();
        // Calls the extension directly on the stored order, bypassing the form and the captcha.
        var order = site.Resolve<NopDataStore>().Orders.Single(o => o.CustomOrderNumber == "1001");
        Assert.Equal(expected, await order.IsCustomerOrderAsync(emailOrPhone));
    }
}
