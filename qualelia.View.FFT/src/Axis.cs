namespace qualelia.View.FFT
{
    public abstract class Axis
    {
        /// <summary>
        /// get manager
        /// </summary>
        public abstract IGraphManager Manager { get; }
        /// <summary>
        /// minimum and maximum values
        /// </summary>
        public abstract ScaleDouble Scale { get; }
        /// <summary>
        /// see <see cref="Scale"/>
        /// </summary>
        public abstract ScaleDouble CurrentScale { get; }
        /// <summary>
        /// visual layout-holding object
        /// </summary>
        public abstract AxisLayout Layout { get; }
        /// <summary>
        /// get the control
        /// </summary>
        public abstract AxisControl Control { get; }

        /// <summary>
        /// get the prefered position
        /// </summary>
        public abstract Position PrefPos { get; }

        /// <summary>
        /// is axis hidden?
        /// </summary>
        public virtual bool Hidden { get { return false; } set { } }

        /// <summary>
        /// scale the axis automatically
        /// </summary>
        /// <returns>returns true if the value changed</returns>
        public abstract bool AutoScale();

        /// <summary>
        /// tells the caller if mouse events are allowed
        /// </summary>
        /// <returns>true -> allowed false -> not allowed</returns>
        public abstract bool AllowMouseEvents();

        /// <summary>
        /// tells if the axis is the opposite of any bar
        /// </summary>
        public abstract bool IsAlone();

        /// <summary>
        /// gets the current scale type 
        /// </summary>
        public abstract ScaleType CurrentScaleType { get; }
    }
}
