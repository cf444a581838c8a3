using System;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.User.Forms.Controls
{
    /// <summary>
    /// The 16 images of the user tree and buttons, by index: 0 user, 1 add user, 2 delete user,
    /// 3 admin, 4 AD user, 5 add AD user, 6 delete AD user, 7 AD group, 10 error, 11 AD users,
    /// 12 local users, 13 load, 14 save, 15 domain. The art is missing: blank placeholders.
    /// </summary>
    public class UserImageList : IDisposable
    {
        public UserImageList()
        {
            ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
            for (int i = 0; i < 16; i++)
                ImageList.Images.Add(new Bitmap(16, 16));
        }

        public ImageList ImageList { get; }

        public void Dispose()
        {
            ImageList.Dispose();
        }
    }
}
