// 示例程序：代替服务调用缓存层，并以 JSON 打印结果。
// dotnet run --project example -- <class> <method> [JSON argument...]
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using ObmeVex.Application.Cache;

// Throws if the named type is missing from the assembly that holds RoleCache.
Type type = typeof(RoleCache).Assembly.GetType("ObmeVex.Application.Cache." + args[0], true);
// 按方法名及 JSON 参数个数（out 参数不计）选取方法
MethodInfo method = type.GetMethods().First(m => m.Name == args[1] && m.GetParameters().Count(p => !p.IsOut) == args.Length - 2);
ParameterInfo[] parameters = method.GetParameters();
object[] values = new object[parameters.Length];
// next starts at 2, past the class and method names.
for (int i = 0, next = 2; i < parameters.Length; i++)
{
    if (!parameters[i].IsOut)
    {
        // The JSON arguments fill the non-out parameters in declaration order.
        values[i] = JsonConvert.DeserializeObject(args[next++], parameters[i].ParameterType);
    }
}
// Needs a public parameterless constructor. Invoke writes the out results back into values.
object result = method.Invoke(Activator.CreateInstance(type), values);
Console.WriteLine(JsonConvert.SerializeObject(result, Formatting.Indented));
foreach (ParameterInfo parameter in parameters.Where(p => p.IsOut))
{
    // Position indexes into values, where Invoke left each out result.
    Console.WriteLine(parameter.Name + ": " + JsonConvert.SerializeObject(values[parameter.Position]));
}
