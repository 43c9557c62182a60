/*
 * Product catalogue page that reads products through the shared context into a list box and
 * rebuilds that list on each search, sort or filter change. Each item's Loaded handlers look up
 * its product by the article number kept in the element's Uid to style prices and discounts. The
 * signed-in user's role decides which edit, delete, new-product and orders controls show. The
 * basket is a product list kept in Application.Current.Properties under "ListOrderUser", and all
 * navigation goes through FrameClass.C_Frame. BaseClass.C_Base must be set before the page is
 * built, because the field initializers query it.
 */
using Sessioa.BaseModel;
using Sessioa.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Sessioa.Pages
{
    /// <summary>
    /// Логика взаимодействия для ProductsPage.xaml
    /// </summary>
    public partial class ProductsPage : Page
    {
        /// <summary>
        /// This initializer runs before either constructor, loading every product with its
        /// manufacturer so the list can show the manufacturer straight away.
        /// </summary>
        List<Product> listProduct = BaseClass.C_Base.Product.Include(x => x.Manufacturer).ToList();
        /// <summary>
        /// Guests keep this empty list as their basket; the signed-in constructor replaces it with
        /// the stored list.
        /// </summary>
        List<Product> listOrder = new List<Product>();
        User user = null;

        public ProductsPage()
        {
            InitializeComponent();
            UserSign.Text = "Вход не выполнен";
            Init();           
        }

        public ProductsPage(User userSign)
        {
            InitializeComponent();
            // A missing key in the Properties dictionary gives null here, and the null check below
            // covers that case; the assigned list is the same object held in Properties, so later
            // additions also change the stored basket.
            listOrder = (List<Product>)Application.Current.Properties["ListOrderUser"];
            user = userSign;
            UserSign.Text = "Вход выолнен: " + user.UserSurname + " " + user.UserName + " " + user.UserPatronymic;
            Init();

            // The basket button shows only when a stored basket exists and holds at least one
            // product.
            if (listOrder != null)
            {
                if (listOrder.Count > 0)
                {
                    OrderActUser.Visibility = Visibility.Visible;
                    OrderActUser.Content = String.Format("Корзина({0})", listOrder.Count);
                }
            }
        }

        private void Init()
        {
            LB_Product.ItemsSource = listProduct;
            // The option lists are fields, so they are ready before Init runs; the first entry of
            // each is picked, which is index 0, meaning no sort and all discount ranges.
            CB_Sort.ItemsSource = sort;
            CB_Sort.SelectedItem = selectSort;

            CB_Filtr.ItemsSource = filtr;
            CB_Filtr.SelectedItem = selectFiltr;

            // This total comes from a count query on the whole table, so it stays the same
            // whatever search or filter is active.
            TB_CountAll.Text = BaseClass.C_Base.Product.Count().ToString();
        }

        private void countPr_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock tb = (TextBlock)sender;
            // The item template puts the product's article number in Uid, and this lookup relies
            // on it matching an existing product.
            Product pu = BaseClass.C_Base.Product.FirstOrDefault(x => x.ProductArticleNumber == tb.Uid);

            // The base price is struck through only when a nonzero discount exists, so it reads as
            // the old price next to the discounted one.
            if (pu.ProductDiscountAmount != null && pu.ProductDiscountAmount != 0)
                tb.TextDecorations = TextDecorations.Strikethrough;
        }

        private void countPr_Loaded_1(object sender, RoutedEventArgs e)
        {
            TextBlock tb = (TextBlock)sender;
            Product pu = BaseClass.C_Base.Product.FirstOrDefault(x => x.ProductArticleNumber == tb.Uid);
            if (pu.ProductDiscountAmount != null && pu.ProductDiscountAmount != 0)
            {
                // Price is cost minus cost times discount over 100; for example, cost 1000 with
                // discount 15 gives 1000 - 150 = 850, shown as "850₽". The value is printed as a
                // double with no rounding.
                tb.Text = ((double)pu.ProductCost - (double)pu.ProductCost * (pu.ProductDiscountAmount / 100d).Value).ToString() + "₽";
              tb.Visibility = Visibility.Visible;
            }
        }

        private void Border_Loaded(object sender, RoutedEventArgs e)
        {
            Border border = (Border)sender;
            Product pu = BaseClass.C_Base.Product.FirstOrDefault(x => x.ProductArticleNumber == border.Uid);

            // A null discount compares false here, so only products with a discount strictly above
            // 15 get the highlight. Exactly 15 falls in the "15% >" filter range but isn't
            // highlighted.
            if (pu.ProductDiscountAmount > 15)
                border.Background = (Brush)new BrushConverter().ConvertFrom("#7fff00");
        }

        private void Discount_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock tb = (TextBlock)sender;
            Product pu = BaseClass.C_Base.Product.FirstOrDefault(x => x.ProductArticleNumber == tb.Uid);

            if (pu.ProductDiscountAmount != null && pu.ProductDiscountAmount != 0)
                tb.Text = String.Format("Скидка {0}%", pu.ProductDiscountAmount);
        }

        // фильтрация и сортировка
        private void SearchTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            setting();
        }

        /// <summary>
        /// Rebuilds the list from the database each time and applies search, then sort, then
        /// filter, so no change builds on an earlier result.
        /// </summary>
        private void setting()
        {
            if (SearchTB.Text.Length > 0)
            {
                // The search matches any part of the name and ignores case, because both sides are
                // lowered before comparing.
                listProduct = BaseClass.C_Base.Product.Where(x => x.ProductName.ToLower().Contains(SearchTB.Text.ToLower())).ToList();
            }
            else
                listProduct = BaseClass.C_Base.Product.ToList();

            // Index 0 keeps the database order. A SelectedIndex of -1, meaning nothing is
            // selected, matches neither 1 nor 2, so no sort is applied.
            if (CB_Sort.SelectedIndex != 0)
            {
                if (CB_Sort.SelectedIndex == 1)
                {
                    // Products are ordered by the price after discount, for example cost 200 at
                    // 10% gives 180, which comes before an undiscounted 190. A product without a
                    // discount sorts by its plain cost.
                    listProduct = listProduct.OrderBy(x => x.ProductDiscountAmount.HasValue ? x.ProductCost - ((x.ProductCost * x.ProductDiscountAmount) / 100) : x.ProductCost).ToList();
                }
                if (CB_Sort.SelectedIndex == 2)
                {
                    listProduct = listProduct.OrderByDescending(x => x.ProductDiscountAmount.HasValue ? x.ProductCost - ((x.ProductCost * x.ProductDiscountAmount) / 100) : x.ProductCost).ToList();
                }
            }


            // Filtering runs after sorting; Where keeps the order, so the sorted order survives.
            if (CB_Filtr.SelectedIndex != 0)
            {
                switch (CB_Filtr.SelectedIndex)
                {
                    case 1:
                        {
                            // A product with no discount value fails every comparison, so it
                            // appears only under "Все диапазоны" and in none of the ranges.
                            listProduct = listProduct.Where(x => x.ProductDiscountAmount >= 0 && x.ProductDiscountAmount <= 9.99).ToList();
                            break;
                        }
                    case 2:
                        {
                            listProduct = listProduct.Where(x => x.ProductDiscountAmount >= 10 && x.ProductDiscountAmount <= 14.99).ToList();
                            break;
                        }
                    case 3:
                        {
                            listProduct = listProduct.Where(x => x.ProductDiscountAmount >= 15).ToList();
                            break;
                        }
                }
            }

            // The source is cleared first so the list box drops its old items before it binds to
            // the new list.
            LB_Product.ItemsSource = null;
            LB_Product.ItemsSource = listProduct;
            // This count shows the products left after search and filter, next to the overall
            // total in TB_CountAll.
            TB_CountActual.Text = listProduct.Count.ToString();
        }

        private void CB_Filtr_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            setting();
        }

        private void CB_Sort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            setting();
        }

        // выход
        private void SignOf_Click(object sender, RoutedEventArgs e)
        {
            // Signing out discards the basket by storing a fresh empty list and quantities.
            Application.Current.Properties["ListOrderUser"] = new List<Product>();
            Application.Current.Properties["ListOrderCountUser"] = new Dictionary<string, int>();
            // After sign-out the login page opens in the shared frame.
            FrameClass.C_Frame.Navigate(new Autorization());
        }

        // технические аспекты
        private void ContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            ContextMenu cont = (ContextMenu)sender;
            // Guests get no context menu at all; signed-in users see it, and its items decide
            // their own visibility.
            if (user == null)
                cont.Visibility = Visibility.Hidden;
        }

        private void EditProduct_Loaded(object sender, RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;

            // Only role 2 can see the edit item; guests and every other role have it hidden.
            if (user == null)
                mi.Visibility = Visibility.Hidden;
            else if (user.UserRole != 2)
                mi.Visibility = Visibility.Hidden;
        }

        private void DeleteProduct_Loaded(object sender, RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;

            if (user == null)
                mi.Visibility = Visibility.Hidden;
            else if (user.UserRole != 2)
                mi.Visibility = Visibility.Hidden;
        }
        

        private void NewProduct_Click(object sender, RoutedEventArgs e)
        {
            FrameClass.C_Frame.Navigate(new ProductCard(user));
        }

        private void NewProduct_Loaded(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;

            // This handler only ever shows the button and never hides it, so anyone other than
            // role 2 keeps the visibility set in markup.
            if(user!=null && user.UserRole == 2)
                btn.Visibility = Visibility.Visible;
        }

        private void EditProduct_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any failure while building or opening the card for the selected product ends in
                // the same generic error box.
                FrameClass.C_Frame.Navigate(new ProductCard(user, (Product)LB_Product.SelectedItem));
            }
            catch
            {
                MessageBox.Show("Непредвиденная ошибка.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void DeleteProduct_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Удалить продукт?", "квешченс", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    // A product that orders hold is refused before it is removed: the database
                    // refuses it, and the removal would also delete its order lines that the shared
                    // context has loaded.
                    if (BaseClass.C_Base.OrderProduct.Any(x => x.ProductArticleNumber == ((Product)LB_Product.SelectedItem).ProductArticleNumber))
                        throw new InvalidOperationException();
                    // This line is reached only after the check above finds no order lines for
                    // this product.
                    BaseClass.C_Base.Product.Remove((Product)LB_Product.SelectedItem);
                    BaseClass.C_Base.SaveChanges();

                    MessageBox.Show("Продукт удален", "Оповещение", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    // A new page instance is opened for the same user, so the product list and
                    // counts are read again; the basket comes back from the stored application
                    // property.
                    FrameClass.C_Frame.Navigate(new ProductsPage(user));
                }
                catch
                {
                    // A failed delete is taken back, so later saves of the shared context don't retry it.
                    foreach (var entry in BaseClass.C_Base.ChangeTracker.Entries().Where(x => x.State == EntityState.Deleted))
                        entry.State = EntityState.Unchanged;
                    MessageBox.Show("Ошибка. Продукт не может быть удален.", "Оповещение", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        private void OrdersUser_Loaded(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;

            if (user != null)
            {
                // Any role above 0 always sees the orders button, while role 0 sees it only if at
                // least one order carries the user's id.
                if (user.UserRole > 0)
                    btn.Visibility = Visibility.Visible;
                else if (BaseClass.C_Base.Order.Where(x => x.UserID == user.UserID).Count() > 0)
                    btn.Visibility = Visibility.Visible;
            }
        }

        private void OrdersUser_Click(object sender, RoutedEventArgs e)
        {
            FrameClass.C_Frame.Navigate(new OrderNew(user));
        }

        private void AddOrder_Click(object sender, RoutedEventArgs e)
        {
            // A product already in the basket isn't added again, so the basket holds each product
            // at most once.
            if(listOrder.Contains((Product)LB_Product.SelectedItem))
                MessageBox.Show("Данный товар уже находится в корзине", "Предупреждение", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            else
            {
                listOrder.Add((Product)LB_Product.SelectedItem);
                // The count label is updated only after an addition, but the button is shown in
                // either case.
                OrderActUser.Content = String.Format("Корзина({0})", listOrder.Count);
            }
            OrderActUser.Visibility = Visibility.Visible;
        }

        private void OrderActUser_Click(object sender, RoutedEventArgs e)
        {
            // The basket is stored before navigating so that OrderCard and any later ProductsPage
            // can read it back under the same key.
            Application.Current.Properties["ListOrderUser"] = listOrder;
            FrameClass.C_Frame.Navigate(new OrderCard(user));
        }

        /// <summary>
        /// setting() reads these entries by position: 0 is no sort, 1 is ascending and 2 is
        /// descending, and for the filter 0 is all and 1 to 3 are the discount ranges checked in
        /// its switch.
        /// </summary>
        private List<string> sort = new List<string>() { "Без сортировки", "По возрастанию", "По убыванию" };
        private List<string> filtr = new List<string>() { "Все диапазоны", "0 - 9,99%", "10 - 14,99%", "15% >" };
        /// <summary>
        /// These strings equal the first entries of the lists above, so Init selects index 0 in
        /// both combo boxes.
        /// </summary>
        private string selectSort = "Без сортировки";
        private string selectFiltr = "Все диапазоны";

    }
}
