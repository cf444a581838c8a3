namespace qualelia.Client.View
{
    public static class ViewHostExtensions
    {
        /// <summary>
        /// Typed form of IViewHost3.GetService: null when the host has no such service.
        /// </summary>
        public static T GetService<T>(this IViewHost3 host) where T : class => host.GetService(typeof(T)) as T;
    }
}
