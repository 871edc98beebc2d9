/*
 * Data holder pairing an FAQ section title with its question-and-answer items.
 */
using System.Collections.Generic;

namespace PelsaTix.Models {
    public class FAQCustom {
        public int Id { get; set; }
        public string Title { get; set; }
        public List<Item> QandAs { get; set; }
    }
}
