namespace Common.DataModels
{
    /// <summary>
    /// Request body envelope: the JSON body is {"Data": ...}. GenericContainer is the response
    /// envelope.
    /// </summary>
    public class PostDataContainer<T>
    {
        public PostDataContainer(T data)
        {
            Data = data;
        }

        public T Data { get; set; }
    }
}
