using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CheckOrderStatus.Tests;

/// <summary>
/// The example host with the plug-in installed, and a browser-like client (cookies, no auto redirect)
/// </summary>
public sealed class Site : IDisposable
{
    private readonly WebApplicationFactory<Program> _factory = new();

    public Site(string email = null)
    {
        Client = _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        if (email != null)
            Client.GetAsync("/login?email=" + email).Wait();
    }

    public HttpClient Client { get; }

    public T Resolve<T>() => _factory.Services.GetRequiredService<T>();

    public Task<string> GetAsync(string url) => Client.GetStringAsync(url);

    /// <summary>Posts the form fields with the antiforgery token of the page that holds the form</summary>
    public async Task<HttpResponseMessage> PostAsync(string formPage, string action, params (string Name, string Value)[] fields)
    {
        var page = await GetAsync(formPage);
        var token = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        var form = fields.Select(f => new KeyValuePair<string, string>(f.Name, f.Value)).Append(new("__RequestVerificationToken", token));
        return await Client.PostAsync(action, new FormUrlEncodedContent(form));
    }

    public async Task<string> PostAndReadAsync(string formPage, string action, params (string, string)[] fields)
    {
        var response = await PostAsync(formPage, action, fields);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>Saves the admin configure page with these fields (an unlisted box is unticked)</summary>
    public Task<string> SaveConfigureAsync(params (string, string)[] fields) =>
        PostAndReadAsync(Configure, Configure, fields);

    public const string Configure = "/Admin/CheckOrderStatusSettings/Configure";

    public void Dispose()
    {
        Client.Dispose();
        _factory.Dispose();
    }
}
