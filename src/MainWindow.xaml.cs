/*
 * Sets up the app's shared state and shows the login page first. The frame and a new
 * BaseModel.BaseU instance go into static holders, and empty per-user order collections go into
 * application properties.
 */
using Sessioa.Classes;
using Sessioa.Pages;
using System.Collections.Generic;
using System.Windows;

namespace Sessioa
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // Set before the first Navigate so that pages can reach FrameClass.C_Frame.
            FrameClass.C_Frame = FrameMain;
            BaseClass.C_Base = new BaseModel.BaseU();

            FrameMain.Navigate(new Autorization());

            Application.Current.Properties["ListOrderUser"]= new List<BaseModel.Product>();
            Application.Current.Properties["ListOrderCountUser"] = new Dictionary<string, int>();
        }

        
    }
}
