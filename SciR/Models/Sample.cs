/*
 * A saved sample row in SQLite. SQLite assigns its integer ID on insert.
 */
using SQLite;
namespace SciR.Models
{
    public class Sample
    {
        public Sample()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string SampleName { get; set; }
        public string TimeStamp { get; set; }
        public string Predictions { get; set; }

    }
}
