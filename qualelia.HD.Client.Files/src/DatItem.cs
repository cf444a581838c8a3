/*
 * Holds one data file for display in a list, together with its writer config, time range, info
 * fields, a check flag and a state index that the State property turns into a status icon. Path,
 * size and modification time are read live from the FileInfo, while Start and Stop come from the
 * range in local time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using qualelia.Icons.Gui.All;
using qualelia.Icons.Gui.Standard;
using qualelia.HD.Common;

using IO = System.IO;

using Res = qualelia.HD.Client.Files.Properties.Resources;

namespace qualelia.HD.Client.Files
{
    public class DatItem
    {
        private int state;
        private readonly IO.FileInfo file;
        private bool isChecked;
        private TimeRangeUtc range;
        private HdWriterConfig config;
        private Dictionary<string, string> infos;

        /// <summary>
        /// The icons are static, so every item shares the same four Image instances instead of
        /// loading its own.
        /// </summary>
        private static readonly Image imgHourglass = Res.img_hourglass;

        private static readonly Image imgRefresh = qualelia.Icons.Gui.Standard.Images.Refresh(16);

        private static readonly Image imgDelete = qualelia.Icons.Gui.Standard.Images.Delete(16);

        private static readonly Image imgCheck = qualelia.Icons.Gui.All.Images.CheckmarkGreen(16);

        public DatItem(IO.FileInfo fileInfo, HdWriterConfig cfg, TimeRangeUtc tRange, Dictionary<string, string> infoFields)
        {
            // A new item starts at -1, which State shows as the hourglass until StateIndex is set.
            state = -1;
            isChecked = false;
            file = fileInfo;
            config = cfg;
            range = tRange;
            infos = infoFields;
        }

        public IO.FileInfo File => file;

        public string Path => file.FullName;
        public long Bytes => file.Length;

        public DateTime Modified => file.LastWriteTime;

        public TimeRangeUtc Range
        {
            get => range;
            set => range = value;
        }

        public DateTime Start => range.StartTimeLocal;

        public DateTime Stop => range.StopTimeLocal;

        public bool IsChecked
        {
            get => isChecked;
            set => isChecked = value;
        }

        /// <summary>
        /// This property is write-only, and State is the only reader of the value.
        /// </summary>
        public int StateIndex
        {
            set => state = value;
        }

        public Image State
        {
            get
            {
                // The mapping is: below 0 gives the hourglass, 0 the refresh icon, 1 the
                // checkmark, and any other value, such as 2 or 7, the delete icon.
                if (state < 0) return imgHourglass;
                if (state == 0) return imgRefresh;
                if (state == 1) return imgCheck;
                return imgDelete;
            }
        }

        public Dictionary<string, string> InfoFields
        {
            get => infos;
            set => infos = value;
        }

        public HdWriterConfig Config
        {
            get => config;
            set => config = value;
        }
    }
}
