/*
 * Describes one issue that the integrity check found, with its test case number, group, severity,
 * location, object, keywords and description.
 */
using PelvatraAtlas_DAL;
using PelvatraCommon;
using PelvatraGSO_DAL;
using PelvatraOmega_DAL;
using PelvatraOmegaCommon;
using PelvatraOmegaRTInfo;
using PelvatraSIEM_DAL;
using CsvHelper;
using Newtonsoft.Json;

namespace TorlaTix
{
	class IntegrityEntity
	{
		public int TestCase { get; set; }
		public string TestGroup { get; set; }
		public string Severity { get; set; }
		public string Location { get; set; }
		public string ObjectName { get; set; }
		public string Keywords { get; set; }
		public string Description { get; set; }
	}
}
