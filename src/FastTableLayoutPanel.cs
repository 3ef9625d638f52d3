/*
 * A TableLayoutPanel that paints through an off-screen double buffer, reducing flicker when many
 * cell controls redraw.
 */
using System.Windows.Forms;

namespace DotS {
    public class FastTableLayoutPanel : TableLayoutPanel {
        public FastTableLayoutPanel() {
            this.SetStyle( ControlStyles.AllPaintingInWmPaint, true );
            this.SetStyle( ControlStyles.UserPaint, true );
            this.SetStyle( ControlStyles.OptimizedDoubleBuffer, true );
        }
    }
}
