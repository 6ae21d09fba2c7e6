namespace Renraro.APIService.Model.Models.Report
{
	/// <summary>A named value given to a report.</summary>
	public class ReportParameters
	{
		public string Name { get; set; }
		public string Value { get; set; }
	}
}
