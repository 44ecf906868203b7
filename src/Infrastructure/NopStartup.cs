/*
 * Registers the plugin's services with nopCommerce dependency injection at startup. The order
 * model validator is transient, while the license status service and logger are scoped. No
 * middleware is added.
 */
using FluentValidation;
using MelveVo.Plugin.Misc.CheckOrderStatus.Logger;
using MelveVo.Plugin.Misc.CheckOrderStatus.Models;
using MelveVo.Plugin.Misc.CheckOrderStatus.Validator;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Infrastructure;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Infrastructure;

public class NopStartup : INopStartup
{
    /// <summary>
    /// 添加服务
    /// </summary>
    /// <param name="services"></param>
    /// <param name="configuration"></param>
    public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
    {
        services.AddTransient<IValidator<CheckOrderModel>, CheckOrderValidator>();
        services.AddScoped<TestDataPlugin>();

        // The factory lambda builds the logger with the argument true instead of letting the
        // container choose a constructor.
        services.AddScoped(_ => new ZENDATRALogger(true));
    }


    /// <param name="application"></param>
    public void Configure(IApplicationBuilder application)
    {
    }


    public int Order => 11; 
}
