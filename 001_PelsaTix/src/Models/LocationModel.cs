/*
 * Pairs a location string with an error message string and has no logic.
 */
namespace PelsaTix.Models
{
	public class LocationModel
	{
        public string ErrorMsg { get; set; }
        public string Location { get; set; }
	}
}
