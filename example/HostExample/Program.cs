// Plays the POS host's part: creates the COM classes and control add-ins from the assemblies
// beside it and drives them from a script (see the README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace HostExample
{
    /// <summary>
    /// Runs a line-based script against the types in the assemblies next to the executable. Each
    /// line creates objects, reads or sets properties, calls methods, shows controls or waits, and
    /// the result is echoed to the console.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Maps each name given to a create command to the instance it made, or to the Type itself
        /// for a static class. Convert also looks words up here, so a created object can be passed
        /// as an argument by its name.
        /// </summary>
        static readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        /// <summary>
        /// Windows Forms controls and COM objects created by the script live on this
        /// single-threaded apartment thread.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            // Every .dll and .exe beside the program is loaded up front so that Create can find a
            // type by its full name. Files that cannot be loaded as assemblies are skipped
            // silently.
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var dll in Directory.GetFiles(dir, "*.dll").Concat(Directory.GetFiles(dir, "*.exe")))
                try { Assembly.LoadFrom(dll); } catch { }
            // The script is read from the file named by the first argument, or from standard input
            // when there is none.
            var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            int failures = 0;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                try { Run(Split(line)); }
                catch (Exception ex)
                {
                    while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                    // Reflection wraps whatever the called member throws in
                    // TargetInvocationException, so the loop above unwraps it to report the real
                    // exception. A failing line is counted and the script goes on.
                    Console.WriteLine("! " + ex.GetType().Name + ": " + ex.Message);
                    failures++;
                }
            }
            // The exit code is 1 when any line failed, otherwise 0.
            return failures == 0 ? 0 : 1;
        }

        /// <summary>
        /// Splits a line into words separated by whitespace, or double-quoted strings in which ""
        /// stands for one quote. For example, a.Say "x ""y""" 2 gives a.Say, x "y" and 2.
        /// </summary>
        static List<string> Split(string line)
        {
            return Regex.Matches(line, "\"((?:[^\"]|\"\")*)\"|(\\S+)").Cast<Match>()
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value.Replace("\"\"", "\"") : m.Groups[2].Value).ToList();
        }

        /// <summary>
        /// The first word selects the form of the command. It is create, wait or show, or else
        /// name.Member, split at the first dot. A static class has no instance, so its members are
        /// reached with a null target.
        /// </summary>
        static void Run(List<string> w)
        {
            if (w[0] == "create") { Create(w[1], w[2], w.Skip(3).ToList()); return; }
            if (w[0] == "wait") { Pump(int.Parse(w[1])); return; }
            if (w[0] == "show") { Show(w[1], w.Count > 2 ? double.Parse(w[2]) : -1); return; }
            int dot = w[0].IndexOf('.');
            var target = objects[w[0].Substring(0, dot)];
            var member = w[0].Substring(dot + 1);
            var type = target as Type ?? target.GetType();
            var instance = target is Type ? null : target;
            if (w.Count > 2 && w[1] == "=")
            {
                var p = type.GetProperty(member);
                p.SetValue(instance, Convert(w[2], p.PropertyType));
                return;
            }
            // A lone name.Member reads a property when one exists. Otherwise it falls through to a
            // method that takes no parameters.
            var prop = w.Count == 1 ? type.GetProperty(member) : null;
            if (prop != null) { Console.WriteLine("= " + Format(prop.GetValue(instance))); return; }
            // Among the overloads with this many parameters, the first whose arguments convert.
            var (method, values) = type.GetMethods().Where(m => m.Name == member && m.GetParameters().Length == w.Count - 1)
                .Select(m => (m, Arguments(m, w))).FirstOrDefault(c => c.Item2 != null);
            if (method == null) throw new MissingMethodException(type.FullName, member);
            var pars = method.GetParameters();
            // Invoke writes the values of ref and out parameters back into the values array, which
            // is what the loop below prints.
            var result = method.Invoke(instance, values);
            if (method.ReturnType != typeof(void)) Console.WriteLine("= " + Format(result));
            for (int i = 0; i < pars.Length; i++)
                if (pars[i].ParameterType.IsByRef) Console.WriteLine("  " + pars[i].Name + " = " + Format(values[i]));
        }

        /// <summary>
        /// Out parameters get no input and stay null. A null result tells Run that this overload
        /// does not fit, so it tries the next one with the same parameter count.
        /// </summary>
        static object[] Arguments(MethodInfo method, List<string> w)
        {
            try { return method.GetParameters().Select((p, i) => p.IsOut ? null : Convert(w[i + 1], p.ParameterType)).ToArray(); }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// The first loaded assembly that knows the full type name wins. An abstract sealed type is
        /// a static class and is stored as the Type itself. Otherwise the first constructor with as
        /// many parameters as arguments is used, and every public event is hooked up to print when
        /// it is raised.
        /// </summary>
        static void Create(string name, string typeName, List<string> args)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null)
                ?? throw new TypeLoadException(typeName);
            if (type.IsAbstract && type.IsSealed) { objects[name] = type; return; }
            var ctor = type.GetConstructors().First(c => c.GetParameters().Length == args.Count);
            var obj = ctor.Invoke(ctor.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray());
            objects[name] = obj;
            foreach (var ev in type.GetEvents())
                ev.AddEventHandler(obj, Handler(name + "." + ev.Name, ev.EventHandlerType));
        }

        /// <summary>
        /// Builds a delegate of the event's exact type with an expression tree. The delegate boxes
        /// each argument to object and calls Raised. Delegates that return a value give back the
        /// default of their return type.
        /// </summary>
        static Delegate Handler(string name, Type handlerType)
        {
            var invoke = handlerType.GetMethod("Invoke");
            var pars = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var body = Expression.Call(typeof(Program).GetMethod(nameof(Raised), BindingFlags.NonPublic | BindingFlags.Static),
                Expression.Constant(name),
                Expression.NewArrayInit(typeof(object), pars.Select(p => Expression.Convert(p, typeof(object)))));
            return Expression.Lambda(handlerType, invoke.ReturnType == typeof(void) ? (Expression)body
                : Expression.Block(body, Expression.Default(invoke.ReturnType)), pars).Compile();
        }

        /// <summary>
        /// Handler finds this method by name as a non-public static method, so renaming it or
        /// changing its access breaks event hooking.
        /// </summary>
        static void Raised(string name, object[] args)
        {
            Console.WriteLine("event " + name + "(" + string.Join(", ", args.Select(Format)) + ")");
        }

        /// <summary>
        /// The order of checks matters. A string and a byte[] are enumerable too, so they are
        /// caught before the IEnumerable case. For example, a 16-byte array prints byte[16], and an
        /// int[] holding 1 and 2 prints [1, 2]. A type derived from EventArgs lists its non-indexed
        /// properties.
        /// </summary>
        static string Format(object value)
        {
            if (value == null) return "null";
            if (value is string s) return s;
            if (value is byte[] b) return "byte[" + b.Length + "]";
            if (value is System.Collections.IEnumerable e) return "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]";
            if (value is EventArgs && value.GetType() != typeof(EventArgs))
                return value.GetType().Name + "{" + string.Join(", ", value.GetType().GetProperties()
                    .Where(p => p.GetIndexParameters().Length == 0).Select(p => p.Name + "=" + FormatSafe(p, value))) + "}";
            return value.ToString();
        }

        /// <summary>
        /// A getter that throws shows the exception's type name instead of stopping the whole line.
        /// </summary>
        static string FormatSafe(PropertyInfo p, object o)
        {
            try { return Format(p.GetValue(o)); } catch (Exception ex) { return ex.GetType().Name; }
        }

        /// <summary>
        /// A word that names a created instance becomes that object, whatever the parameter type.
        /// Otherwise object and string parameters get the raw text, and "null" gives null for
        /// reference types. A byte[] is read from Base64, and enums are parsed ignoring case.
        /// Anything else goes through the type's converter with the invariant culture, so 1.5 reads
        /// as a double everywhere.
        /// </summary>
        static object Convert(string text, Type type)
        {
            if (type.IsByRef) type = type.GetElementType();
            if (objects.TryGetValue(text, out var obj) && !(obj is Type)) return obj;
            if (type == typeof(object) || type == typeof(string)) return text;
            if (text == "null" && !type.IsValueType) return null;
            if (type == typeof(byte[])) return System.Convert.FromBase64String(text);
            if (type.IsEnum) return Enum.Parse(type, text, true);
            return System.ComponentModel.TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }

        /// <summary>
        /// An object that is not a Control must have a parameterless CreateControl method, public
        /// or not, which supplies the control. A control that is not a Form is put in a form with a
        /// margin and a minimum size. A 200x100 control gets a 300x200 form, and a 500x300 one a
        /// 540x360 form. Without a seconds argument, messages are pumped until the form is closed.
        /// </summary>
        static void Show(string name, double seconds)
        {
            var obj = objects[name];
            var control = obj as Control ?? (Control)obj.GetType().GetMethod("CreateControl",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(obj, null);
            var form = control as Form;
            if (form == null)
            {
                form = new Form { Text = name, Width = Math.Max(control.Width + 40, 300), Height = Math.Max(control.Height + 60, 200) };
                form.Controls.Add(control);
            }
            form.Show();
            if (seconds < 0)
                while (form.Visible) { Application.DoEvents(); Thread.Sleep(10); }
            else Pump((int)(seconds * 1000));
        }

        /// <summary>
        /// Processes window messages in 10 ms steps so that shown forms paint and their events
        /// fire. It runs at least once, even for 0 ms, and "wait 250" loops about 25 times.
        /// </summary>
        static void Pump(int ms)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            do { Application.DoEvents(); Thread.Sleep(10); } while (DateTime.Now < end);
        }
    }
}
