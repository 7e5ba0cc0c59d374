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
            this.textBoxId = new System.Windows.Forms.TextBox();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.buttonLogin = new System.Windows.Forms.Button();
            this.buttonLogout = new System.Windows.Forms.Button();
            this.buttonSaveAccount = new System.Windows.Forms.Button();
            this.buttonRefreshAccount = new System.Windows.Forms.Button();
            this.buttonRegisterPassword = new System.Windows.Forms.Button();
            this.buttonFindPassword = new System.Windows.Forms.Button();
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
            // textBoxId
            // 
            this.textBoxId.Location = new System.Drawing.Point(12, 12);
            this.textBoxId.Name = "textBoxId";
            this.textBoxId.Size = new System.Drawing.Size(100, 21);
            this.textBoxId.TabIndex = 2;
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Location = new System.Drawing.Point(118, 12);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.PasswordChar = '*';
            this.textBoxPassword.Size = new System.Drawing.Size(100, 21);
            this.textBoxPassword.TabIndex = 3;
            // 
            // buttonLogin
            // 
            this.buttonLogin.Location = new System.Drawing.Point(12, 41);
            this.buttonLogin.Name = "buttonLogin";
            this.buttonLogin.Size = new System.Drawing.Size(100, 23);
            this.buttonLogin.TabIndex = 4;
            this.buttonLogin.Text = "로그인";
            this.buttonLogin.Click += new System.EventHandler(this.ButtonLogin_Click);
            // 
            // buttonLogout
            // 
            this.buttonLogout.Location = new System.Drawing.Point(118, 41);
            this.buttonLogout.Name = "buttonLogout";
            this.buttonLogout.Size = new System.Drawing.Size(100, 23);
            this.buttonLogout.TabIndex = 5;
            this.buttonLogout.Text = "로그아웃";
            this.buttonLogout.Click += new System.EventHandler(this.ButtonLogout_Click);
            // 
            // buttonSaveAccount
            // 
            this.buttonSaveAccount.Location = new System.Drawing.Point(12, 70);
            this.buttonSaveAccount.Name = "buttonSaveAccount";
            this.buttonSaveAccount.Size = new System.Drawing.Size(100, 23);
            this.buttonSaveAccount.TabIndex = 6;
            this.buttonSaveAccount.Text = "계정 저장";
            this.buttonSaveAccount.Click += new System.EventHandler(this.ButtonSaveAccount_Click);
            // 
            // buttonRefreshAccount
            // 
            this.buttonRefreshAccount.Location = new System.Drawing.Point(118, 70);
            this.buttonRefreshAccount.Name = "buttonRefreshAccount";
            this.buttonRefreshAccount.Size = new System.Drawing.Size(100, 23);
            this.buttonRefreshAccount.TabIndex = 7;
            this.buttonRefreshAccount.Text = "계정 새로고침";
            this.buttonRefreshAccount.Click += new System.EventHandler(this.ButtonRefreshAccount_Click);
            // 
            // buttonRegisterPassword
            // 
            this.buttonRegisterPassword.Location = new System.Drawing.Point(12, 99);
            this.buttonRegisterPassword.Name = "buttonRegisterPassword";
            this.buttonRegisterPassword.Size = new System.Drawing.Size(100, 23);
            this.buttonRegisterPassword.TabIndex = 8;
            this.buttonRegisterPassword.Text = "비밀번호 등록";
            this.buttonRegisterPassword.Click += new System.EventHandler(this.ButtonRegisterPassword_Click);
            // 
            // buttonFindPassword
            // 
            this.buttonFindPassword.Location = new System.Drawing.Point(118, 99);
            this.buttonFindPassword.Name = "buttonFindPassword";
            this.buttonFindPassword.Size = new System.Drawing.Size(100, 23);
            this.buttonFindPassword.TabIndex = 9;
            this.buttonFindPassword.Text = "비밀번호 찾기";
            this.buttonFindPassword.Click += new System.EventHandler(this.ButtonFindPassword_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(661, 369);
            this.Controls.Add(this.axLGUBaseOpenApi1);
            this.Controls.Add(this.textBoxId);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.buttonLogin);
            this.Controls.Add(this.buttonLogout);
            this.Controls.Add(this.buttonSaveAccount);
            this.Controls.Add(this.buttonRefreshAccount);
            this.Controls.Add(this.buttonRegisterPassword);
            this.Controls.Add(this.buttonFindPassword);
            this.Name = "MainForm";
            this.Text = "MainForm";
            ((System.ComponentModel.ISupportInitialize)(this.axLGUBaseOpenApi1)).EndInit();
            this.ResumeLayout(false);

        }

        private AxLGUBASEOPENAPILib.AxLGUBaseOpenApi axLGUBaseOpenApi1;
        private System.Windows.Forms.TextBox textBoxId;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.Button buttonLogin;
        private System.Windows.Forms.Button buttonLogout;
        private System.Windows.Forms.Button buttonSaveAccount;
        private System.Windows.Forms.Button buttonRefreshAccount;
        private System.Windows.Forms.Button buttonRegisterPassword;
        private System.Windows.Forms.Button buttonFindPassword;
    }
}
