namespace Pomocne
{
    /// <summary>
    /// Plain ID/Name pair; Name stays null until set.
    /// </summary>
    public class MyComboBoxList
    {

        /// <summary>
        /// Id
        /// </summary>
        public int ID { get; set; }     

        /// <summary>
        /// nazwa
        /// </summary>
        public string  Name { get; set; }
    }
}
