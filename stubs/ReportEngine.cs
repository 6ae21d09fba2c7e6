// Stand-in for the report engine, a renderer that can't be had here. It lays out no report design:
// it writes the title and the lines as text on one PDF page.
using System.Collections.Generic;
using System.Text;

namespace Renraro.Reporting
{
	public static class ReportEngine
	{
		/// <summary>A one-page PDF with the title and one line of text for each line.</summary>
		public static byte[] RenderPdf(string title, IEnumerable<string> lines)
		{
			var text = new StringBuilder($"BT /F1 16 Tf 50 790 Td ({escape(title)}) Tj /F1 11 Tf");
			foreach (string line in lines)
			{
				text.Append($" 0 -18 Td ({escape(line)}) Tj");
			}
			text.Append(" ET");
			string[] objects =
			{
				"<< /Type /Catalog /Pages 2 0 R >>",
				"<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
				"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
				"<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
				$"<< /Length {text.Length} >>\nstream\n{text}\nendstream"
			};
			var pdf = new StringBuilder("%PDF-1.4\n");
			var offsets = new List<int>();
			for (int i = 0; i < objects.Length; i++)
			{
				offsets.Add(pdf.Length);
				pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
			}
			int xref = pdf.Length;
			pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
			foreach (int offset in offsets)
			{
				pdf.Append($"{offset:D10} 00000 n \n");
			}
			pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
			return Encoding.GetEncoding("ISO-8859-1").GetBytes(pdf.ToString());
		}

		private static string escape(string text)
		{
			return text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
		}
	}
}
