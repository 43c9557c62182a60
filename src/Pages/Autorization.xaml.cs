/*
 * Login page that checks the entered login and password against BaseClass.C_Base.User. On a match
 * it opens ProductsPage for that user; a separate button opens it with no user.
 */
using Sessioa.Classes;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Sessioa.Pages
{
    /// <summary>
    /// Логика взаимодействия для Autorization.xaml
    /// </summary>
    public partial class Autorization : Page
    {
        /// <summary>
        /// Counts failed sign-ins; after two failures it pauses and resets.
        /// </summary>
        int attempts = 0;
        public Autorization()
        {
            InitializeComponent();
           
        }

        private void Sign_Click(object sender, RoutedEventArgs e)
        {
            // Exact login match; null when none exists.
            var userSign = BaseClass.C_Base.User.FirstOrDefault(x=>x.UserLogin==Login.Text);
            if (userSign != null)
            {
                if(userSign.UserPassword == Password.Text)
                FrameClass.C_Frame.Navigate(new ProductsPage(userSign));
                else
                {
                    MessageBox.Show("Пароль указан неверно","Ошибка авторизации",MessageBoxButton.OK,MessageBoxImage.Error);
                    attempts++;
                }
            }
            else
            {
                MessageBox.Show("Пользователя нет в системе", "Ошибка авторизации", MessageBoxButton.OK, MessageBoxImage.Error);
                attempts++;
            }
            // Thread.Sleep here blocks the UI thread for ten seconds, then counting restarts.
            if (attempts==2)
            {
                System.Threading.Thread.Sleep(10000);
                attempts = 0;
            }
        }

        private void Mode_Click(object sender, RoutedEventArgs e)
        {
            FrameClass.C_Frame.Navigate(new ProductsPage());
        }
    }
}
