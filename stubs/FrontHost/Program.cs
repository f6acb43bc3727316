// Пример хоста вместо iikoFront: касса в памяти из файла данных, плагин создаётся, как это делает iikoFront,
// действия кассира читаются из стандартного ввода, в конце ввода плагин освобождается.
// Команды: order <продукт>... | pay <№> <тип оплаты> <сумма> | bill <№> | delete <№> | split <№> <позиция>... |
// scan <№> <код> | button <№ или -> <надпись> | session
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Host;

namespace FrontHost
{
    public static class Program
    {
        private static bool IsPlugin(Type type)
        {
            try
            {
                return typeof(IFrontPlugin).IsAssignableFrom(type) && !type.IsAbstract;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void Main(string[] args)
        {
            var data = JObject.Parse(File.ReadAllText(args.Length > 0 ? args[0] : "host-data.json"));
            var terminal = new Terminal(Path.GetFullPath(args.Length > 1 ? args[1] : "configs"));
            terminal.PaymentTypes.AddRange(data["paymentTypes"].Select(t => new Named { Name = (string)t["name"], PaymentSystemKey = (string)t["key"] }));
            terminal.DiscountTypes.AddRange(data["discountTypes"].Select(t => new Named { Name = (string)t }));
            terminal.Categories.AddRange(data["categories"].Select(c => new Named { Name = (string)c }));
            terminal.Products.AddRange(data["products"].Select(p => new Product
            {
                Name = (string)p["name"],
                Price = (decimal)p["price"],
                Category = terminal.Categories.FirstOrDefault(c => c.Name == (string)p["category"])
            }));

            var assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugin.MtsPremium.dll"));
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types; // без WPF (Mono) загружаются не все типы
            }
            var pluginType = types.Single(IsPlugin);
            using ((IFrontPlugin)Activator.CreateInstance(pluginType))
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0)
                        continue;
                    var order = words.Length > 1 ? terminal.Orders.FirstOrDefault(o => o.Number.ToString() == words[1]) : null;
                    switch (words[0])
                    {
                        case "order":
                            order = terminal.OpenOrder(words.Skip(1).Select(n => terminal.Products.Single(p => p.Name == n)).ToArray());
                            break;
                        case "pay":
                            terminal.Pay(order, words[2], decimal.Parse(words[3]));
                            break;
                        case "bill":
                            terminal.Bill(order);
                            break;
                        case "delete":
                            terminal.Delete(order);
                            break;
                        case "split":
                            order = terminal.Split(order, words.Skip(2).Select(i => order.Items[int.Parse(i) - 1]).ToArray());
                            break;
                        case "scan":
                            Console.WriteLine(terminal.Scan(order, words[2]) ? "код принят плагином" : "код не для плагина");
                            break;
                        case "button":
                            terminal.PressButton(string.Join(" ", words.Skip(2)), order);
                            break;
                        case "session":
                            terminal.OpenCafeSession();
                            break;
                    }
                    if (order != null)
                        Console.WriteLine($"Заказ {order.Number}: {order.Status}, сумма {order.FullSum}, скидки: {string.Join(", ", order.Discounts.Select(d => d.Name))}");
                }
            }
        }
    }
}
