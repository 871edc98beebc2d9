/*
 * Plain record of an id, text and description, used for FAQ entries.
 */
namespace PelsaTix.Models
{
	public class Item
	{
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
	}


}
