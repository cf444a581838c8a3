using System.Collections.Generic;

namespace qualelia.Logging.Loggers
{
    /// <summary>
    /// Hands each event that passes its own level on to its children (each checks its own level).
    /// </summary>
    public class CompositeLogger : Logger
    {
        private readonly List<Logger> children = new List<Logger>();

        public CompositeLogger(params Logger[] children)
        {
            foreach (Logger child in children)
                if (child != null)
                    this.children.Add(child);
        }

        public override void Open()
        {
            foreach (Logger child in children.ToArray())
                if (!child.IsOpen)
                    child.Open();
            base.Open();
        }

        public override void Close()
        {
            foreach (Logger child in children.ToArray())
                child.Close();
            base.Close();
        }

        public override void RemoveChild(Logger child)
        {
            lock (this)
                children.Remove(child);
        }

        protected override void Write(Event ev)
        {
            foreach (Logger child in children)
                child.Log(ev);
        }
    }
}
