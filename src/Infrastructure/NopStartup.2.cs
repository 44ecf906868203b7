/*
 * Registers CheckOrderValidator as the FluentValidation validator for CheckOrderModel through
 * nopCommerce's startup pipeline, and adds no middleware. Because the registration is transient,
 * each resolution gets a new validator instance.
 */
using FluentValidation;
using MelveVo.Plugin.Misc.CheckOrderStatus.Models;
using MelveVo.Plugin.Misc.CheckOrderStatus.Validator;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Infrastructure;
using Nop.Services.Plugins;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Infrastructure
{
    public class NopStartup : INopStartup
    {
        public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
            services.AddTransient<IValidator<CheckOrderModel>, CheckOrderValidator>();
        }

        public void Configure(IApplicationBuilder application)
        {

        }

        public int Order
        {
            // nopCommerce orders the INopStartup classes it runs by this value.
            get { return 11; }
        }
    }
}
