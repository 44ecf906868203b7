// Stand-in for nopCommerce's engine (Nop.Core.Infrastructure): the engine context, file provider,
// type finder, start-up and registrar contracts and the AutoMapper set-up, as the plug-in and the
// example host call them.
using System.Reflection;
using Autofac;
using AutoMapper;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Configuration;

namespace Nop.Core.Infrastructure
{
    public class NopEngine
    {
        private readonly IServiceProvider _root;

        public NopEngine(IServiceProvider root) => _root = root;

        /// <summary>Resolves from the current request's services, else from the root container; null when not registered</summary>
        public T Resolve<T>() where T : class
        {
            var services = _root.GetService<IHttpContextAccessor>()?.HttpContext?.RequestServices ?? _root;
            return services.GetService<T>();
        }
    }

    public static class EngineContext
    {
        public static NopEngine Current { get; set; }
    }

    public interface INopStartup
    {
        void ConfigureServices(IServiceCollection services, IConfiguration configuration);
        void Configure(IApplicationBuilder application);
        int Order { get; }
    }

    public interface ITypeFinder
    {
        IEnumerable<Type> FindClassesOfType<T>();
        IEnumerable<Type> FindClassesOfType(Type assignTypeFrom);
    }

    /// <summary>Finds concrete classes in the given assemblies (the stand-in's and the plug-in's)</summary>
    public class AppDomainTypeFinder : ITypeFinder
    {
        private readonly Assembly[] _assemblies;

        public AppDomainTypeFinder(params Assembly[] assemblies) => _assemblies = assemblies;

        public IEnumerable<Type> FindClassesOfType<T>() => FindClassesOfType(typeof(T));

        /// <summary>Classes assignable to the type; for an open generic interface, those that implement any closed form of it</summary>
        public IEnumerable<Type> FindClassesOfType(Type assignTypeFrom) => _assemblies
            .SelectMany(a => a.GetTypes())
            .Where(t => t.IsClass && !t.IsAbstract && (assignTypeFrom.IsAssignableFrom(t)
                || assignTypeFrom.IsGenericTypeDefinition && t.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == assignTypeFrom)));
    }

    public interface INopFileProvider
    {
        /// <summary>Maps "~/..." and relative paths to a full path under the host's content root</summary>
        string MapPath(string path);
        bool FileExists(string filePath);
        long FileLength(string path);
        void DeleteFile(string filePath);
        Task<byte[]> ReadAllBytesAsync(string filePath);
        string GetFileName(string path);
    }

    public class NopFileProvider : INopFileProvider
    {
        private readonly string _root;

        public NopFileProvider(string root) => _root = root;

        public string MapPath(string path) => Path.Combine(_root, path.Replace("~/", "").TrimStart('/'));
        public bool FileExists(string filePath) => File.Exists(filePath);
        public long FileLength(string path) => File.Exists(path) ? new FileInfo(path).Length : -1;
        public void DeleteFile(string filePath) => File.Delete(filePath);
        public Task<byte[]> ReadAllBytesAsync(string filePath) => File.ReadAllBytesAsync(filePath);
        public string GetFileName(string path) => Path.GetFileName(path);
    }
}

namespace Nop.Core.Infrastructure.DependencyManagement
{
    public interface IDependencyRegistrar
    {
        void Register(ContainerBuilder builder, ITypeFinder typeFinder, NopConfig config);
        int Order { get; }
    }
}

namespace Nop.Core.Infrastructure.Mapper
{
    public interface IOrderedMapperProfile
    {
        int Order { get; }
    }

    public abstract class BaseMapperProfile : Profile, IOrderedMapperProfile
    {
        public virtual int Order => 0;
    }

    /// <summary>The mapper that the settings-model mapping extensions use; the host initializes it</summary>
    public static class AutoMapperConfiguration
    {
        public static IMapper Mapper { get; private set; }

        public static void Init(MapperConfiguration config) => Mapper = config.CreateMapper();
    }
}
