namespace VBReport.Example
{
    using System;

    /// <summary>
    /// Fills the variables of one sheet of a design file and writes the report; an output path
    /// that ends in .pdf writes a PDF.
    /// Example DESIGN SHEET OUTPUT [name=value ...]
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: Example DESIGN SHEET OUTPUT [name=value ...]");
                return 2;
            }
            string strError = null;
            using (XlsReport report = new XlsReport())
            {
                report.Error += (sender, e) => strError = strError ?? (e.ErrorNo + ": " + report.ErrorMessage);
                report.FileName = args[0];
                report.Start.File();
                report.Page.Begin(args[1], "1");
                for (int i = 3; i < args.Length; i++)
                {
                    string[] strParts = args[i].Split(new char[] { '=' }, 2);
                    report.Cell(report.Option.KeyWord + strParts[0]).Value = (strParts.Length > 1) ? strParts[1] : "";
                }
                report.Page.End();
                if (args[2].EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    report.Out.PDF(args[2]);
                }
                else
                {
                    report.Out.File(args[2]);
                }
            }
            Console.WriteLine(strError ?? ("wrote " + args[2]));
            return (strError == null) ? 0 : 1;
        }
    }
}
