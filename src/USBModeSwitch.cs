/*
 * Lets the user pick one of three USB modes and applies it through DeviceAPI. At load, the current
 * mode is read into both mode and selectedMode and shown on three checkboxes that act like radio
 * buttons. Each click stores its code in selectedMode: 1 for storage card, 2 for flash, 3 for
 * ActiveSync. OK compares the two fields: if they match, the form just closes; otherwise the
 * matching DeviceAPI call runs, and the form closes only when that call reports success.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Runtime.InteropServices;

namespace USBModeSwitch
{
    public class USBModeSwitch : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox checkBox_TF;//declare object
        private System.Windows.Forms.CheckBox checkBox_Flash;//声明控件对象
        private System.Windows.Forms.CheckBox checkBox_AC;//声明控件对象
        private System.Windows.Forms.Button button1;
        /// <summary>
        /// Mode read from the device at load; compared with selectedMode to decide whether anything
        /// must be applied.
        /// </summary>
        private static int mode;
        /// <summary>
        /// The user's pick; it starts equal to mode, so pressing OK without clicking a box applies
        /// nothing.
        /// </summary>
        private static int selectedMode;

        /// <summary>
        /// Each switch call reports success as a bool, which button1_Click uses to decide between
        /// closing and showing an error.
        /// </summary>
        [DllImport("DeviceAPI.dll")]
        static extern int usb_device_get_current_mode();
        [DllImport("DeviceAPI.dll")]
        static extern bool usb_device_close_usb_function();
        [DllImport("DeviceAPI.dll")]
        static extern bool usb_device_storage_card_as_udisk();
        [DllImport("DeviceAPI.dll")]
        static extern bool usb_device_flash_as_udisk();
        [DllImport("DeviceAPI.dll")]
        static extern bool usb_device_set_as_activeSync();

        //回收资源
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        //初始化函数
        private void InitializeComponent()
        {
            this.checkBox_TF = new System.Windows.Forms.CheckBox();
            this.checkBox_Flash = new System.Windows.Forms.CheckBox();
            this.checkBox_AC = new System.Windows.Forms.CheckBox();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkBoxTF
            // 
            this.checkBox_TF.Location = new System.Drawing.Point(5, 11);
            this.checkBox_TF.Name = "checkBoxTF";
            this.checkBox_TF.Size = new System.Drawing.Size(187, 20);
            this.checkBox_TF.TabIndex = 3;
            this.checkBox_TF.Text = "Storage Card For U Disk";
            this.checkBox_TF.Click += new System.EventHandler(this.checkBox_TF_Click);
            // 
            // checkBoxFlash
            // 
            this.checkBox_Flash.Location = new System.Drawing.Point(5, 39);
            this.checkBox_Flash.Name = "checkBoxFlash";
            this.checkBox_Flash.Size = new System.Drawing.Size(170, 20);
            this.checkBox_Flash.TabIndex = 4;
            this.checkBox_Flash.Text = "Flash Disk For U Disk";
            this.checkBox_Flash.Click += new System.EventHandler(this.checkBox_Flash_Click);
            // 
            // checkBoxAC
            // 
            this.checkBox_AC.Location = new System.Drawing.Point(5, 67);
            this.checkBox_AC.Name = "checkBoxAC";
            this.checkBox_AC.Size = new System.Drawing.Size(170, 23);
            this.checkBox_AC.TabIndex = 5;
            this.checkBox_AC.Text = "Activesync";
            this.checkBox_AC.Click += new System.EventHandler(this.checkBox_AC_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(75, 95);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(48, 30);
            this.button1.TabIndex = 6;
            this.button1.Text = "OK";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // USBModeSwitch
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.ClientSize = new System.Drawing.Size(198, 134);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.checkBox_AC);
            this.Controls.Add(this.checkBox_Flash);
            this.Controls.Add(this.checkBox_TF);
            this.Location = new System.Drawing.Point(10, 60);
            this.MaximizeBox = false;
            this.Name = "USBModeSwitch";
            this.Text = "USBModeSwitch";
            this.Load += new System.EventHandler(this.USBModeSwitch_Load);
            this.ResumeLayout(false);
        }

        //主窗体的构造函数
        public USBModeSwitch()
        {
            //构造主窗体

            InitializeComponent();
        }

        private void USBModeSwitch_Load(object sender, EventArgs e)
        {
            // A code outside 1 to 3 clears all three boxes; because no handler ever stores such a
            // code, OK then simply closes unless the user picks a box.
            mode=selectedMode=usb_device_get_current_mode();

            if (mode == 1)
            {
                checkBox_TF.Checked = true;
                checkBox_Flash.Checked = false;
                checkBox_AC.Checked = false;
            }
            else if (mode == 2)
            {
                checkBox_Flash.Checked = true;
                checkBox_TF.Checked = false;
                checkBox_AC.Checked = false;
            }
            else if (mode == 3)
            {
                checkBox_AC.Checked = true;
                checkBox_TF.Checked = false;
                checkBox_Flash.Checked = false;
            }
            else
            {
                checkBox_TF.Checked = false;
                checkBox_Flash.Checked = false;
                checkBox_AC.Checked = false;
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Example: loaded mode 2, the user clicks the storage card box, so selectedMode is 1
            // and usb_device_storage_card_as_udisk runs; on false the message shows and the form
            // stays open, so the user can try again or pick another mode.
            if (mode != selectedMode)
            {
                if (selectedMode == 1)
                {
                    if (usb_device_storage_card_as_udisk())
                    {
                        this.Close();
                    }
                    else
                    {
                        MessageBox.Show("Saving failed!");
                    }
                }
                else if (selectedMode == 2)
                {
                    if (usb_device_flash_as_udisk())
                    {
                        this.Close();
                    }
                    else
                    {
                        MessageBox.Show("Saving failed!");
                    }
                }
                else if (selectedMode == 3)
                {
                    if (usb_device_set_as_activeSync())
                    {
                        this.Close();
                    }
                    else
                    {
                        MessageBox.Show("Saving failed!");
                    }
                }
            }
            else//直接退出
                this.Close();
        }
       
       
        /// <summary>
        /// Whatever the click did to this box, it is forced back to checked and the other two are
        /// cleared, so exactly one box stays checked after any click, and clicking the checked box
        /// cannot empty the selection.
        /// </summary>
        private void checkBox_TF_Click(object sender, EventArgs e)
        {
            if (checkBox_Flash.Checked || checkBox_AC.Checked)
            {
                checkBox_Flash.Checked = false;
                checkBox_AC.Checked = false;
                
            }
            checkBox_TF.Checked = true;
            selectedMode = 1;
        }


        /// <summary>
        /// Same exclusive pattern, recording code 2.
        /// </summary>
        private void checkBox_Flash_Click(object sender, EventArgs e)
        {
            if (checkBox_TF.Checked || checkBox_AC.Checked)
            {
                checkBox_TF.Checked = false;
                checkBox_AC.Checked = false;
            }
            checkBox_Flash.Checked = true;
            selectedMode = 2;

        }

        /// <summary>
        /// Same exclusive pattern, recording code 3.
        /// </summary>
        private void checkBox_AC_Click(object sender, EventArgs e)
        {
            if (checkBox_TF.Checked || checkBox_Flash.Checked)
            {

                checkBox_TF.Checked = false;
                checkBox_Flash.Checked = false;
            }
            checkBox_AC.Checked = true;
            selectedMode = 3;

        }
    }
}
