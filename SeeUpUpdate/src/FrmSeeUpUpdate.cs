/*
 * An empty update window whose layout comes from InitializeComponent.
 */
using System.Windows.Forms;

namespace SeeUpUpdate
{
    public partial class FrmSeeUpUpdate : Form
    {
        public FrmSeeUpUpdate()
        {
            InitializeComponent();
        }
    }
}
