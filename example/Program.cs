// Example host: starts the plug-in the way nopCommerce does for a plug-in (descriptor, container,
// start-ups, registrars, mapper profiles, routes, install) and serves the host's own pages.
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using AutoMapper;
using FluentValidation.AspNetCore;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;
using Nop.Core.Infrastructure.Mapper;
using Nop.Data;
using Nop.Services.Plugins;
using Nop.Web.Framework.Mvc.Routing;

var builder = WebApplication.CreateBuilder(args);
var root = builder.Environment.ContentRootPath;
// Web defaults give camelCase, case-insensitive property matching, and the converter reads enums
// by name, so plugin.json and store.json can give an order status as text such as "Pending".
var json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { Converters = { new JsonStringEnumConverter() } };

var descriptor = JsonSerializer.Deserialize<PluginDescriptor>(File.ReadAllText(Path.Combine(root, "Plugins/MelveVo.Misc.CheckOrderStatus/plugin.json")), json);
// The assembly is loaded by name, taken from the descriptor's file name without its extension
// (e.g. "Plugin.dll" gives "Plugin"), so it must be resolvable by that name from the host.
var pluginAssembly = Assembly.Load(Path.GetFileNameWithoutExtension(descriptor.FileName));
// Single throws unless the assembly holds exactly one type assignable to IPlugin.
descriptor.PluginType = pluginAssembly.GetTypes().Single(t => typeof(IPlugin).IsAssignableFrom(t));
var typeFinder = new AppDomainTypeFinder(typeof(NopEngine).Assembly, pluginAssembly);
// Activator needs a public parameterless constructor, so any found class without one makes this
// throw.
T[] Instances<T>() => typeFinder.FindClassesOfType<T>().Select(t => (T)Activator.CreateInstance(t)).ToArray();

builder.Host.UseServiceProviderFactory(new AutofacServiceProviderFactory());
builder.Services.AddHttpContextAccessor();
builder.Services.AddControllersWithViews().AddApplicationPart(pluginAssembly).AddRazorRuntimeCompilation();
builder.Services.AddFluentValidationAutoValidation();
// Kept as an array so that Configure below runs on these same instances, in ascending Order.
var startups = Instances<INopStartup>().OrderBy(s => s.Order).ToArray();
foreach (var startup in startups)
    startup.ConfigureServices(builder.Services, builder.Configuration);
builder.Host.ConfigureContainer<ContainerBuilder>(container =>
{
    // One data store instance serves the whole container, so every scope reads and changes the
    // same in-memory lists.
    container.RegisterInstance(JsonSerializer.Deserialize<NopDataStore>(File.ReadAllText(Path.Combine(root, "store.json")), json));
    container.RegisterInstance(descriptor);
    container.RegisterType(descriptor.PluginType).InstancePerLifetimeScope();
    foreach (var registrar in Instances<IDependencyRegistrar>().OrderBy(r => r.Order))
        registrar.Register(container, typeFinder, new NopConfig());
});
// The cast throws if a class implements the ordered profile interface without deriving from
// Profile.
AutoMapperConfiguration.Init(new MapperConfiguration(config =>
{
    foreach (var profile in Instances<IOrderedMapperProfile>().OrderBy(p => p.Order))
        config.AddProfile((Profile)profile);
}));

var app = builder.Build();
// Set before the startups' Configure and before any request, because plug-in code resolves
// services through EngineContext.Current.
EngineContext.Current = new NopEngine(app.Services);
foreach (var startup in startups)
    startup.Configure(app);

// sign-in and store-scope stand-ins: a cookie names the customer's e-mail / the admin's chosen store
app.MapGet("/login", (HttpContext context, string email) =>
{
    // A missing e-mail writes an empty cookie, which the work context answers with the guest
    // customer.
    context.Response.Cookies.Append(WorkContext.CustomerCookie, email ?? "");
    return Results.Redirect("/");
});
app.MapGet("/storescope", (HttpContext context, int storeId) =>
{
    // An id that names no store is still written; the store context then reports scope 0, all
    // stores.
    context.Response.Cookies.Append(StoreContext.StoreScopeCookie, storeId.ToString());
    return Results.Redirect("/Admin");
});
// Providers run from highest Priority down, all before the host's own routes below.
foreach (var routeProvider in Instances<IRouteProvider>().OrderByDescending(p => p.Priority))
    routeProvider.RegisterRoutes(app);
app.MapControllerRoute("Homepage", "", new { controller = "Home", action = "Index" });
app.MapControllerRoute("areaRoute", "{area:exists}/{controller=Home}/{action=Index}/{id?}");

// Installs in a scope of its own at every start, so Installed is already true when the first
// request arrives.
using (var scope = app.Services.CreateScope())
{
    await descriptor.Instance<IPlugin>(scope.ServiceProvider).InstallAsync();
    descriptor.Installed = true;
}

app.Run();

public partial class Program
{
}
