namespace Solrator {
    /// <summary>
    /// Interface to identify that this class is a piece of data to be an entry in the ApplicationData collection.
    /// </summary>
    public interface IApplicationData {
        /// <summary>
        /// This is a deep copy of this object which can be used to snapshot it's current state.
        /// </summary>
        IApplicationData Duplicate();
        string Name { get; set;}
        string Description { get; set; }
    }
}
