using System.Drawing;
using System.Windows.Forms;

namespace Freda2
{
	public partial class FormLibrary
	{
		private System.ComponentModel.IContainer components = null;
		private MainMenu mainMenu1;
		private MenuItem menuItemActions;
		private MenuItem menuItemDismiss;
		private TextBox textBoxBookDetail;
		private LibraryListBox libraryListBox1;
		private ComboBox comboBoxFilter;
		private Timer timerStartSearching;
		private MenuItem menuItemOpenBook;
		private MenuItem menuItemAddBooks;
		private MenuItem menuItemRemoveBooks;
		private MenuItem menuItemRemoveBook;
		private ComboBox comboBoxFilterText;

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
			this.mainMenu1 = new MainMenu();
			this.menuItemActions = new MenuItem();
			this.menuItemOpenBook = new MenuItem();
			this.menuItemAddBooks = new MenuItem();
			this.menuItemRemoveBooks = new MenuItem();
			this.menuItemRemoveBook = new MenuItem();
			this.menuItemDismiss = new MenuItem();
			this.textBoxBookDetail = new TextBox();
			this.comboBoxFilter = new ComboBox();
			this.timerStartSearching = new Timer();
			this.comboBoxFilterText = new ComboBox();
			this.libraryListBox1 = new LibraryListBox();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItemActions);
			this.mainMenu1.MenuItems.Add(this.menuItemDismiss);
			// 
			// menuItemActions
			// 
			this.menuItemActions.MenuItems.Add(this.menuItemOpenBook);
			this.menuItemActions.MenuItems.Add(this.menuItemAddBooks);
			this.menuItemActions.MenuItems.Add(this.menuItemRemoveBooks);
			this.menuItemActions.MenuItems.Add(this.menuItemRemoveBook);
			this.menuItemActions.Text = "Actions ...";
			// 
			// menuItemOpenBook
			// 
			this.menuItemOpenBook.Text = "Open Book";
			this.menuItemOpenBook.Click += new System.EventHandler(this.menuItemOpenBook_Click);
			// 
			// menuItemAddBooks
			// 
			this.menuItemAddBooks.Text = "Add Books";
			this.menuItemAddBooks.Click += new System.EventHandler(this.menuItemAddBooks_Click);
			// 
			// menuItemRemoveBooks
			// 
			this.menuItemRemoveBooks.Text = "Remove Books";
			this.menuItemRemoveBooks.Click += new System.EventHandler(this.menuItemRemoveBooks_Click);
			// 
			// menuItemRemoveBook
			// 
			this.menuItemRemoveBook.Text = "Remove Book";
			this.menuItemRemoveBook.Click += new System.EventHandler(this.menuItemRemoveBook_Click);
			// 
			// menuItemDismiss
			// 
			this.menuItemDismiss.Text = "Dismiss";
			this.menuItemDismiss.Click += new System.EventHandler(this.menuItemDismiss_Click);
			// 
			// textBoxBookDetail
			// 
			this.textBoxBookDetail.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.textBoxBookDetail.BackColor = Color.LightGray;
			this.textBoxBookDetail.BorderStyle = BorderStyle.Fixed3D;
			this.textBoxBookDetail.Font = new Font("Courier New", 8F, FontStyle.Regular);
			this.textBoxBookDetail.Location = new Point(0, 200);
			this.textBoxBookDetail.Multiline = true;
			this.textBoxBookDetail.Name = "textBoxBookDetail";
			this.textBoxBookDetail.ReadOnly = true;
			this.textBoxBookDetail.ScrollBars = ScrollBars.Vertical;
			this.textBoxBookDetail.Size = new Size(234, 65);
			this.textBoxBookDetail.TabIndex = 5;
			this.textBoxBookDetail.Text = "\r\n";
			// 
			// comboBoxFilter
			// 
			this.comboBoxFilter.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxFilter.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			this.comboBoxFilter.Items.Add("Author contains");
			this.comboBoxFilter.Items.Add("Title contains");
			this.comboBoxFilter.Items.Add("Source contains");
			this.comboBoxFilter.Items.Add("Any field contains");
			this.comboBoxFilter.Location = new Point(3, 3);
			this.comboBoxFilter.Name = "comboBoxFilter";
			this.comboBoxFilter.Size = new Size(144, 24);
			this.comboBoxFilter.TabIndex = 10;
			this.comboBoxFilter.SelectedIndexChanged += new System.EventHandler(this.comboBoxFilter_SelectedIndexChanged);
			// 
			// timerStartSearching
			// 
			this.timerStartSearching.Tick += new System.EventHandler(this.timerStartSearching_Tick);
			// 
			// comboBoxFilterText
			// 
			this.comboBoxFilterText.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.comboBoxFilterText.DropDownStyle = ComboBoxStyle.DropDown;
			this.comboBoxFilterText.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			this.comboBoxFilterText.Location = new Point(150, 3);
			this.comboBoxFilterText.Name = "comboBoxFilterText";
			this.comboBoxFilterText.Size = new Size(84, 24);
			this.comboBoxFilterText.TabIndex = 12;
			this.comboBoxFilterText.TextChanged += new System.EventHandler(this.comboBoxFilterText_TextChanged);
			// 
			// libraryListBox1
			// 
			this.libraryListBox1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
				| AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.libraryListBox1.Font = new Font("Tahoma", 8F, FontStyle.Regular);
			this.libraryListBox1.Location = new Point(3, 31);
			this.libraryListBox1.Name = "libraryListBox1";
			this.libraryListBox1.Size = new Size(231, 163);
			this.libraryListBox1.TabIndex = 9;
			this.libraryListBox1.SelectedIndexChanged += new System.EventHandler(this.libraryListBox1_SelectedIndexChanged);
			// 
			// FormLibrary
			// 
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = Color.LightGray;
			this.ClientSize = new Size(240, 268);
			this.Controls.Add(this.comboBoxFilterText);
			this.Controls.Add(this.comboBoxFilter);
			this.Controls.Add(this.libraryListBox1);
			this.Controls.Add(this.textBoxBookDetail);
			this.Menu = this.mainMenu1;
			this.Name = "FormLibrary";
			this.Text = "Freda";
			this.Load += new System.EventHandler(this.FormLibrary_Load);
			this.Activated += new System.EventHandler(this.FormLibrary_Activated);
			this.ResumeLayout(false);
		}
	}
}
