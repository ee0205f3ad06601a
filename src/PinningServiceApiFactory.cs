namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// A singleton factory that returns a new instance of PinningServiceApi
    /// </summary>
    /// 
    public class PinningServiceApiFactory
    {
        /// <summary>
        /// Sets up the factory to return objects of the specific derived class of PinningServiceApiFactory.
        /// </summary>
        public static void SetUpFactory(PinningServiceApiFactory factory)
        {
            // Replaces the shared factory for every later caller of Instance. Passing null makes
            // the next Instance read create a default factory.
            _instance = factory;
        }

        /// <summary>
        /// Returns the current instance of PinningServiceApiFactory
        /// </summary>
        public static PinningServiceApiFactory Instance
        {
            get
            {
                return _instance ?? (_instance = new PinningServiceApiFactory());
            }
        }

        /// <summary>
        /// A constructor method.
        /// </summary>
        public PinningServiceApiFactory() { }

        /// <summary>
        /// Creates an object that implements the IPinningServiceApi interface.
        /// </summary>
        /// <returns>Returns an object that implements the IPinningServiceApi interface.</returns>
        public virtual IPinningServiceApi GetPinningApi()
        {
            // Returns a new PinningServiceApi on every call. Derived factories override this to
            // supply another implementation.
            return new PinningServiceApi();
        }

        // The one and only instance of the singleton
        private static PinningServiceApiFactory _instance = new PinningServiceApiFactory();
    }
}
