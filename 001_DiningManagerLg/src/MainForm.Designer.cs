namespace DiningManagerLg
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.axLGUBaseOpenApi1 = new AxLGUBASEOPENAPILib.AxLGUBaseOpenApi();
            ((System.ComponentModel.ISupportInitialize)(this.axLGUBaseOpenApi1)).BeginInit();
            this.SuspendLayout();
            // 
            // axLGUBaseOpenApi1
            // 
            this.axLGUBaseOpenApi1.Enabled = true;
            this.axLGUBaseOpenApi1.Location = new System.Drawing.Point(246, 99);
            this.axLGUBaseOpenApi1.Name = "axLGUBaseOpenApi1";
            this.axLGUBaseOpenApi1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axLGUBaseOpenApi1.OcxState")));
            this.axLGUBaseOpenApi1.Size = new System.Drawing.Size(100, 50);
            this.axLGUBaseOpenApi1.TabIndex = 1;
            this.axLGUBaseOpenApi1.SendRingEvent += new AxLGUBASEOPENAPILib._DLGUBaseOpenApiEvents_SendRingEventEventHandler(this.AxLGUBaseOpenApi1_SendRingEvent);
            this.axLGUBaseOpenApi1.SendChannelListEvent += new AxLGUBASEOPENAPILib._DLGUBaseOpenApiEvents_SendChannelListEventEventHandler(this.AxLGUBaseOpenApi1_SendChannelListEvent);
            this.axLGUBaseOpenApi1.SendChannelOutEvent += new AxLGUBASEOPENAPILib._DLGUBaseOpenApiEvents_SendChannelOutEventEventHandler(this.AxLGUBaseOpenApi1_SendChannelOutEvent);
            this.axLGUBaseOpenApi1.SendLoginResultEvent += new AxLGUBASEOPENAPILib._DLGUBaseOpenApiEvents_SendLoginResultEventEventHandler(this.AxLGUBaseOpenApi1_SendLoginResultEvent);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(661, 369);
            this.Controls.Add(this.axLGUBaseOpenApi1);
            this.Name = "MainForm";
            this.Text = "MainForm";
            ((System.ComponentModel.ISupportInitialize)(this.axLGUBaseOpenApi1)).EndInit();
            this.ResumeLayout(false);

        }

        private AxLGUBASEOPENAPILib.AxLGUBaseOpenApi axLGUBaseOpenApi1;
    }
}
