/*
 * Registers TestDataPlugin with the Autofac container as one shared instance, resolved by its own
 * type.
 */
using Autofac;
using MelveVo.Plugin.Misc.CheckOrderStatus.Logger;
using Nop.Core.Configuration;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;

namespace MelveVo.Plugin.Misc.CheckOrderStatus
{
    /// <summary>
    /// Dependency registrar
    /// </summary>
    public class DependencyRegistrar : IDependencyRegistrar
    {
        public void Register(ContainerBuilder builder, ITypeFinder typeFinder, NopConfig config)
        {
            // SingleInstance gives every resolve the same object, so any state it holds is shared.
            builder.RegisterType<TestDataPlugin>().As<TestDataPlugin>().SingleInstance();
        }

        public int Order => 10;
    }
}
