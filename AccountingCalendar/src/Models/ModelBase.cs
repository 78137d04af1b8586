namespace AccountingCalendar.Models
{
    /// <summary>
    /// Common base of the models: the row id, given by the constructor or set later.
    /// </summary>
    [System.Serializable]
    public class ModelBase
    {
        public ModelBase()
        {
        }

        public ModelBase(int id)
        {
            Id = id;
        }

        public int Id { get; set; }
    }
}
