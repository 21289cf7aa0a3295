namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    partial class DeployProperties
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeployProperties));
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("");
            this.label1 = new System.Windows.Forms.Label();
            this.PostStepList = new System.Windows.Forms.ListView();
            this.NameColumn = new System.Windows.Forms.ColumnHeader();
            this.Order = new System.Windows.Forms.ColumnHeader();
            this.DescriptionColumn = new System.Windows.Forms.ColumnHeader();
            this.label2 = new System.Windows.Forms.Label();
            this.ClassName = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.Parameter = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
            this.Description = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.ExecutionOrder = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(4, 0);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.label1.Size = new System.Drawing.Size(997, 41);
            this.label1.TabIndex = 0;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // PostStepList
            // 
            this.PostStepList.CheckBoxes = true;
            this.PostStepList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.NameColumn,
            this.Order,
            this.DescriptionColumn});
            this.PostStepList.FullRowSelect = true;
            this.PostStepList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            listViewItem1.StateImageIndex = 0;
            this.PostStepList.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1});
            this.PostStepList.Location = new System.Drawing.Point(4, 44);
            this.PostStepList.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.PostStepList.MultiSelect = false;
            this.PostStepList.Name = "PostStepList";
            this.PostStepList.Size = new System.Drawing.Size(992, 189);
            this.PostStepList.TabIndex = 1;
            this.PostStepList.UseCompatibleStateImageBehavior = false;
            this.PostStepList.View = System.Windows.Forms.View.Details;
            this.PostStepList.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.PostStepList_ItemChecked);
            this.PostStepList.SelectedIndexChanged += new System.EventHandler(this.PostStepList_SelectedIndexChanged);
            // 
            // NameColumn
            // 
            this.NameColumn.Text = "Name";
            this.NameColumn.Width = 250;
            // 
            // Order
            // 
            this.Order.Text = "Order";
            this.Order.Width = 40;
            // 
            // DescriptionColumn
            // 
            this.DescriptionColumn.Text = "Description";
            this.DescriptionColumn.Width = 445;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(4, 250);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.label2.Size = new System.Drawing.Size(87, 22);
            this.label2.TabIndex = 2;
            this.label2.Text = "Class Name:";
            // 
            // ClassName
            // 
            this.ClassName.AutoSize = true;
            this.ClassName.Location = new System.Drawing.Point(123, 250);
            this.ClassName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.ClassName.Name = "ClassName";
            this.ClassName.Size = new System.Drawing.Size(50, 17);
            this.ClassName.TabIndex = 3;
            this.ClassName.Text = "{class}";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(4, 273);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.label4.Size = new System.Drawing.Size(83, 22);
            this.label4.TabIndex = 4;
            this.label4.Text = "Description:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(4, 319);
            this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(78, 17);
            this.label5.TabIndex = 5;
            this.label5.Text = "Parameter:";
            // 
            // Parameter
            // 
            this.Parameter.Location = new System.Drawing.Point(127, 315);
            this.Parameter.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Parameter.Name = "Parameter";
            this.Parameter.Size = new System.Drawing.Size(869, 22);
            this.Parameter.TabIndex = 6;
            this.Parameter.TextChanged += new System.EventHandler(this.Parameter_TextChanged);
            // 
            // Description
            // 
            this.Description.Location = new System.Drawing.Point(127, 273);
            this.Description.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Description.Name = "Description";
            this.Description.Size = new System.Drawing.Size(871, 32);
            this.Description.TabIndex = 7;
            this.Description.Text = "Description\r\nDescription";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 351);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(114, 17);
            this.label3.TabIndex = 8;
            this.label3.Text = "Execution Order:";
            // 
            // ExecutionOrder
            // 
            this.ExecutionOrder.Location = new System.Drawing.Point(127, 347);
            this.ExecutionOrder.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.ExecutionOrder.Name = "ExecutionOrder";
            this.ExecutionOrder.Size = new System.Drawing.Size(47, 22);
            this.ExecutionOrder.TabIndex = 9;
            this.ExecutionOrder.TextChanged += new System.EventHandler(this.ExecutionOrder_TextChanged);
            this.ExecutionOrder.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ExecutionOrder_KeyPress);
            // 
            // DeployProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ExecutionOrder);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.Description);
            this.Controls.Add(this.Parameter);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.ClassName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.PostStepList);
            this.Controls.Add(this.label1);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "DeployProperties";
            this.Size = new System.Drawing.Size(1001, 495);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListView PostStepList;
        private System.Windows.Forms.ColumnHeader NameColumn;
        private System.Windows.Forms.ColumnHeader DescriptionColumn;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label ClassName;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox Parameter;
        private System.Windows.Forms.Label Description;
        private System.Windows.Forms.ColumnHeader Order;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox ExecutionOrder;
    }
}
