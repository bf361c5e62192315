// Plain stand-in for the Stimulsoft report engine (commercial, not served). Load reads a text
// template, Render fills its {name} placeholders from the variables, Show writes the rendered text
// to a temporary file and opens it with the shell.
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Stimulsoft.Report
{
    public class StiVariable
    {
        public object Value { get; set; }
    }

    public class StiVariablesCollection
    {
        private readonly Dictionary<string, StiVariable> items = new Dictionary<string, StiVariable>();

        public StiVariable this[string name]
        {
            get
            {
                if (!items.TryGetValue(name, out StiVariable v)) items[name] = v = new StiVariable();
                return v;
            }
        }

        public IEnumerable<KeyValuePair<string, StiVariable>> All => items;
    }

    public class StiDictionary
    {
        public StiVariablesCollection Variables { get; } = new StiVariablesCollection();
    }

    public class StiReport
    {
        public StiDictionary Dictionary { get; } = new StiDictionary();
        public string Template { get; set; } = "";
        public string RenderedText { get; private set; }

        public void Load(string path) { Template = File.ReadAllText(path); }

        public void Compile() { }

        public void Render()
        {
            string text = Template;
            foreach (var v in Dictionary.Variables.All)
                text = text.Replace("{" + v.Key + "}", v.Value.Value?.ToString() ?? "");
            RenderedText = text;
        }

        public void Show()
        {
            string path = Path.Combine(Path.GetTempPath(), "report-" + Path.GetRandomFileName() + ".txt");
            File.WriteAllText(path, RenderedText ?? Template);
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }
    }
}
