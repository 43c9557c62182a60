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
        int n = 0;
        public Autorization()
        {
            InitializeComponent();
           
        }

        private void Sign_Click(object sender, RoutedEventArgs e)
        {
            var b = BaseClass.C_Base.User.FirstOrDefault(x=>x.UserLogin==Login.Text);
            if (b != null)
            {
                if(b.UserPassword == Password.Text)
                FrameClass.C_Frame.Navigate(new ProductsPage(b));
                else
                {
                    MessageBox.Show("Пароль указан неверно","Ошибка авторизации",MessageBoxButton.OK,MessageBoxImage.Error);
                    n++;
                }
            }
            else
            {
                MessageBox.Show("Пользователя нет в системе", "Ошибка авторизации", MessageBoxButton.OK, MessageBoxImage.Error);
                n++;
            }
            if (n==2)
            {
                System.Threading.Thread.Sleep(10000);
                n = 0;
            }
        }

        private void Mode_Click(object sender, RoutedEventArgs e)
        {
            FrameClass.C_Frame.Navigate(new ProductsPage());
        }
    }
}
