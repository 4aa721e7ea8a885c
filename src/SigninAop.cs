/*
 * Castle interceptor that runs the call first, then logs the method name, the comma-joined
 * arguments and the return value; if the call throws, nothing is logged.
 */
using Castle.DynamicProxy;

namespace brasalio
{
    /// <summary>
    /// 记录被拦截的调用及其结果
    /// </summary>
    public class SigninAop : IInterceptor
    {
        public void Intercept(IInvocation invocation)
        {
            invocation.Proceed();
            BrasalioConsole.logger.Info("{0}({1})：{2}", invocation.Method.Name, string.Join(",", invocation.Arguments), invocation.ReturnValue);
        }
    }
}
