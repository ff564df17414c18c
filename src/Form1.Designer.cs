namespace SideBySide3D
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.pictureBox_l = new System.Windows.Forms.PictureBox();
            this.pictureBox_r = new System.Windows.Forms.PictureBox();
            this.button_view = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.parallax_txt = new System.Windows.Forms.Label();
            this.help = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_l)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_r)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox_l
            // 
            this.pictureBox_l.BackColor = System.Drawing.Color.Black;
            this.pictureBox_l.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pictureBox_l.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBox_l.Location = new System.Drawing.Point(12, 12);
            this.pictureBox_l.Name = "pictureBox_l";
            this.pictureBox_l.Size = new System.Drawing.Size(176, 99);
            this.pictureBox_l.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox_l.TabIndex = 0;
            this.pictureBox_l.TabStop = false;
            this.pictureBox_l.Click += new System.EventHandler(this.pictureBox_l_Click);
            this.pictureBox_l.DragDrop += new System.Windows.Forms.DragEventHandler(this.pictureBox_l_DragDrop);
            this.pictureBox_l.DragEnter += new System.Windows.Forms.DragEventHandler(this.pictureBox_l_DragEnter);
            // 
            // pictureBox_r
            // 
            this.pictureBox_r.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox_r.BackColor = System.Drawing.Color.Black;
            this.pictureBox_r.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBox_r.Location = new System.Drawing.Point(196, 12);
            this.pictureBox_r.Name = "pictureBox_r";
            this.pictureBox_r.Size = new System.Drawing.Size(176, 99);
            this.pictureBox_r.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox_r.TabIndex = 1;
            this.pictureBox_r.TabStop = false;
            this.pictureBox_r.Click += new System.EventHandler(this.pictureBox_r_Click);
            this.pictureBox_r.DragDrop += new System.Windows.Forms.DragEventHandler(this.pictureBox_r_DragDrop);
            this.pictureBox_r.DragEnter += new System.Windows.Forms.DragEventHandler(this.pictureBox_r_DragEnter);
            // 
            // button_view
            // 
            this.button_view.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.button_view.Enabled = false;
            this.button_view.Location = new System.Drawing.Point(155, 116);
            this.button_view.Name = "button_view";
            this.button_view.Size = new System.Drawing.Size(75, 23);
            this.button_view.TabIndex = 3;
            this.button_view.Text = "View";
            this.button_view.UseVisualStyleBackColor = true;
            this.button_view.Click += new System.EventHandler(this.button_view_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 114);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Left image";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(309, 114);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Right image";
            // 
            // parallax_txt
            // 
            this.parallax_txt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.parallax_txt.AutoSize = true;
            this.parallax_txt.Location = new System.Drawing.Point(257, 121);
            this.parallax_txt.Name = "parallax_txt";
            this.parallax_txt.Size = new System.Drawing.Size(0, 13);
            this.parallax_txt.TabIndex = 7;
            // 
            // help
            // 
            this.help.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.help.Location = new System.Drawing.Point(92, 116);
            this.help.Name = "help";
            this.help.Size = new System.Drawing.Size(23, 23);
            this.help.TabIndex = 8;
            this.help.Text = "?";
            this.help.UseVisualStyleBackColor = true;
            this.help.Click += new System.EventHandler(this.help_Click);
            // 
            // Form1
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 149);
            this.Controls.Add(this.help);
            this.Controls.Add(this.parallax_txt);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button_view);
            this.Controls.Add(this.pictureBox_r);
            this.Controls.Add(this.pictureBox_l);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "SideBySide3D viewer";
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Form1_KeyPress);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_l)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_r)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBox_l;
        private System.Windows.Forms.PictureBox pictureBox_r;
        private System.Windows.Forms.Button button_view;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label parallax_txt;
        private System.Windows.Forms.Button help;
    }
}
