/*
 * Keeps two rectangles, a larger and a smaller, that are read from and written to integer registry
 * values under a caller-supplied key. LoadSettings builds both from corner and size values,
 * normalizes each one, then calls SwapAndCheckPerson so that m_rtP1 ends up with the larger area.
 * SaveSetting writes them back under the same value names, so a later load rebuilds the same
 * rectangles. VARect does the area, centre and validity arithmetic that the ordering depends on.
 */
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.Analytics
{
    internal class Point2D
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    internal class Point3D
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
    }

    internal class VARect
    {
        public int Left { get; set; }
        public int Right { get; set; }
        public int Top { get; set; }
        public int Bottom { get; set; }
        /// <summary>
        /// Width and Height are negative until Normalize has put the edges in order, for example
        /// Left 50 and Right 10 give a Width of -40.
        /// </summary>
        public int Width => this.Right - this.Left;
        public int Height => this.Bottom - this.Top;
        /// <summary>
        /// A rectangle whose edges are all zero or negative counts as invalid, and Reset produces
        /// exactly that state, so a reset rectangle drops out of the checks in SwapAndCheckPerson.
        /// </summary>
        public bool IsValid => this.Left > 0 || this.Top > 0 || this.Right > 0 || this.Bottom > 0;
        /// <summary>
        /// Integer division rounds the centre down for positive values, for example Left 10 and
        /// Right 15 give an XCenter of 12.
        /// </summary>
        public int XCenter => (this.Left + this.Right) / 2;
        public int YCenter => (this.Top + this.Bottom) / 2;
        /// <summary>
        /// Area in square units, for example a 10 by 20 rectangle gives 200; if both axes are
        /// inverted the product is still positive, so callers normalize first.
        /// </summary>
        public int Size => this.Width * this.Height;

        /// <summary>
        /// Swaps edges in place so that Left &lt;= Right and Top &lt;= Bottom, for example Left 50
        /// and Right 10 become Left 10 and Right 50; the area is unchanged and Width becomes
        /// positive.
        /// </summary>
        public void Normalize()
        {
            if (this.Left > this.Right)
            {
                int temp = this.Right;
                this.Right = this.Left;
                this.Left = temp;
            }
            if (this.Top > this.Bottom)
            {
                int temp = this.Bottom;
                this.Bottom = this.Top;
                this.Top = temp;
            }
        }

        public void Reset()
        {
            this.Left = 0;
            this.Top = 0;
            this.Right = 0;
            this.Bottom = 0;
        }

        /// <summary>
        /// Copies the four edges by value so that the two rectangles stay separate objects; rt must
        /// not be null.
        /// </summary>
        public void Copy(VARect rt)
        {
            this.Left = rt.Left;
            this.Right = rt.Right;
            this.Top = rt.Top;
            this.Bottom = rt.Bottom;
        }
    }

    internal class VARegion
    {
        /// <summary>
        /// Stays allocated for the object's lifetime; only its edges change, through Copy, Reset
        /// and LoadSettings.
        /// </summary>
        private readonly VARect m_rtP1 = new(); /* Bigger Person */
        private readonly VARect m_rtP2 = new(); /* Smaller Person */
        public bool AllowOverlap { get; set; }

        /// <summary>
        /// Both valid: if AllowOverlap is set and the integer centres match, the smaller rectangle
        /// is cleared; otherwise the two swap when m_rtP1 has the smaller area, for example 100
        /// against 400. Only m_rtP2 valid: it moves into m_rtP1 and is reset. Otherwise nothing
        /// changes.
        /// </summary>
        public void SwapAndCheckPerson() /* Always keep m_rtP1 the bigger one */
        {
            // Holds the old m_rtP1 during the three-way copy, because Copy overwrites the target
            // in place.
            VARect rtTemp = new();
            if (this.m_rtP1.IsValid && this.m_rtP2.IsValid)
            {
                if (this.AllowOverlap && this.m_rtP1.XCenter == this.m_rtP2.XCenter && this.m_rtP1.YCenter == this.m_rtP2.YCenter)
                {
                    this.m_rtP2.Reset();
                }
                else
                {
                    if (this.m_rtP1.Size < this.m_rtP2.Size)
                    {
                        rtTemp.Copy(this.m_rtP1);
                        this.m_rtP1.Copy(this.m_rtP2);
                        this.m_rtP2.Copy(rtTemp);
                    }
                }
            }
            else if (this.m_rtP2.IsValid)
            {
                this.m_rtP1.Copy(this.m_rtP2);
                this.m_rtP2.Reset();
            }
        }

        /// <summary>
        /// Min* values become m_rtP2 and Max* values become m_rtP1, and Right and Bottom are origin
        /// plus size; for example MinX 10 and MinWidth 30 give Left 10 and Right 40. Missing values
        /// default to 0, which leaves an all-zero, invalid rectangle.
        /// </summary>
        public void LoadSettings(string sKey)
        {
            this.m_rtP2.Left = RegistryUtil.ReadIntValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, sKey, "MinX", 0);
            this.m_rtP2.Top = RegistryUtil.ReadIntValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, sKey, "MinY", 0);

            this.m_rtP1.Left = RegistryUtil.ReadIntValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, sKey, "MaxX", 0);
            this.m_rtP1.Top = RegistryUtil.ReadIntValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, sKey, "MaxY", 0);

            this.m_rtP2.Right = this.m_rtP2.Left + RegistryUtil.ReadIntValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, sKey, "MinWidth", 0);
            this.m_rtP2.Bottom = this.m_rtP2.Top + RegistryUtil.ReadIntValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, sKey, "MinHeight", 0);

            this.m_rtP1.Right = this.m_rtP1.Left + RegistryUtil.ReadIntValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, sKey, "MaxWidth", 0);
            this.m_rtP1.Bottom = this.m_rtP1.Top + RegistryUtil.ReadIntValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, sKey, "MaxHeight", 0);

            // A negative stored width or height would put Right before Left, so normalizing here
            // keeps Size and the centres meaningful for the swap that follows.
            this.m_rtP1.Normalize();
            this.m_rtP2.Normalize();

            // This may swap or clear the rectangles, so the Min/Max pairing after loading can
            // differ from the stored values.
            this.SwapAndCheckPerson();
        }

        /// <summary>
        /// Writes origin plus Width and Height, the inverse of LoadSettings, so the smaller
        /// rectangle is stored as Min* and the larger as Max*.
        /// </summary>
        public void SaveSetting(string sKey)
        {
            RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, sKey, "MinX", this.m_rtP2.Left);
            RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, sKey, "MinY", this.m_rtP2.Top);
            RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, sKey, "MaxX", this.m_rtP1.Left);
            RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, sKey, "MaxY", this.m_rtP1.Top);
            RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, sKey, "MinWidth", this.m_rtP2.Width);
            RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, sKey, "MinHeight", this.m_rtP2.Height);
            RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, sKey, "MaxWidth", this.m_rtP1.Width);
            RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, sKey, "MaxHeight", this.m_rtP1.Height);
        }
    }
}
