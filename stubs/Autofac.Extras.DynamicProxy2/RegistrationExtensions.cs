// Stand-in for the package Autofac.Extras.DynamicProxy2, which the package source does not serve.
// It holds only what BrasalioConsole uses: EnableClassInterceptors() and [Intercept(typeof(X))].
// The registered class is replaced by a Castle class proxy whose interceptors are the services named
// by the class's Intercept attributes, resolved from the container; only the methods that the class
// itself declares are intercepted.
using System;
using System.Linq;
using System.Reflection;
using Autofac.Builder;
using Castle.DynamicProxy;

namespace Autofac.Extras.DynamicProxy2
{
    public static class RegistrationExtensions
    {
        private static readonly ProxyGenerator generator = new ProxyGenerator();

        public static IRegistrationBuilder<TLimit, TActivatorData, TStyle> EnableClassInterceptors<TLimit, TActivatorData, TStyle>(
            this IRegistrationBuilder<TLimit, TActivatorData, TStyle> registration)
            where TActivatorData : ReflectionActivatorData
        {
            Type type = registration.ActivatorData.ImplementationType;
            Type[] services = type.GetCustomAttributes(typeof(InterceptAttribute), true)
                .Cast<InterceptAttribute>().Select(a => a.InterceptorService).ToArray();
            ProxyGenerationOptions options = new ProxyGenerationOptions(new DeclaredMethodsHook());
            registration.ActivatorData.ImplementationType = generator.ProxyBuilder.CreateClassProxyType(type, Type.EmptyTypes, options);
            return registration.WithParameter(
                (p, c) => p.ParameterType == typeof(IInterceptor[]),
                (p, c) => services.Select(s => (IInterceptor)c.Resolve(s)).ToArray());
        }

        private class DeclaredMethodsHook : AllMethodsHook
        {
            public override bool ShouldInterceptMethod(Type type, MethodInfo methodInfo)
            {
                return methodInfo.DeclaringType == type;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class InterceptAttribute : Attribute
    {
        public InterceptAttribute(Type interceptorService)
        {
            InterceptorService = interceptorService;
        }

        public Type InterceptorService { get; private set; }
    }
}
