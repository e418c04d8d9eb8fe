namespace Solrator {
    /// <summary>
    /// Interface to identify that this class is a piece of data to be an entry in the ApplicationData collection.
    /// </summary>
    public partial interface IApplicationData {
        string Name { get; set;}
        string Description { get; set; }
    }
}
