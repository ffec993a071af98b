using System;
using System.Drawing;
using System.Windows.Forms;
using SerialSample;

namespace TelteLix
{
    /// <summary>
    /// One port of the port list: its name, its state and the board found on it.
    /// </summary>
    public class PortListControl : UserControl
    {
        public IPort Port;
        private PictureBox boardPicture = new PictureBox();
        private Label nameLabel = new Label();
        private Label stateLabel = new Label();
        private Label boardLabel = new Label();

        public PortListControl(EvderiaCustomList list, IPort port, String name)
        {
            Port = port;
            Height = 52;
            boardPicture.SetBounds(4, 4, 40, 40);
            boardPicture.SizeMode = PictureBoxSizeMode.StretchImage;
            nameLabel.SetBounds(50, 2, 200, 16);
            nameLabel.Font = new Font(Font, FontStyle.Bold);
            nameLabel.Text = name;
            stateLabel.SetBounds(50, 18, 200, 16);
            boardLabel.SetBounds(50, 34, 200, 16);
            Controls.AddRange(new Control[] { boardPicture, nameLabel, stateLabel, boardLabel });
            showPort();
            Port.PortMessage += new PortMessageEventHandler(port_PortMessage);
        }

        /// <summary>
        /// Port messages come on the port's threads; the control is updated on its own.
        /// </summary>
        private void port_PortMessage(IPort sender, SerialMessage message)
        {
            if (message.Type != SerialMessageTypes.PORT_STATECHANGE && message.Type != SerialMessageTypes.PORT_PROPERTY_VALUE)
                return;
            try
            {
                if (InvokeRequired)
                    BeginInvoke(new MethodInvoker(showPort));
                else
                    showPort();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The board is the first entry of BoardTypes whose id the "board" property starts with;
        /// the last, empty id matches any board, and a port with no such property yet.
        /// </summary>
        private void showPort()
        {
            stateLabel.Text = Port.State.ToString();
            String board = Port.Properties.ContainsKey("board") ? Port.Properties["board"].Value : "";
            BoardTypes type = Array.Find(BoardTypes.Types, t => board.StartsWith(t.BoardId));
            boardPicture.Image = type.BoardImage;
            boardLabel.Text = type.BoardType;
        }

        protected override void Dispose(bool disposing)
        {
            Port.PortMessage -= port_PortMessage;
            base.Dispose(disposing);
        }
    }
}
