/*
 * Shows a list of orders for the signed-in user and lets it be sorted by cost and filtered by
 * discount band. The constructor loads orders by role and binds them to the list box. Loaded
 * handlers on each item template element look records up again by the Uid they carry to set
 * customer name, status, delivery-date and stock-warning visuals. Both combo boxes route to Sett,
 * which computes each order's Cost and Discount, reloads, filters, sorts and rebinds.
 */
using Sessioa.BaseModel;
using Sessioa.Classes;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Sessioa.Pages
{
    public partial class OrderNew : Page
    {
        User user = null;
        /// <summary>
        /// Sett switches on the index, so index 0 keeps query order, 1 sorts by cost descending and
        /// 2 ascending.
        /// </summary>
        List<string> sortList = new List<string>() { "Без сортировки", "По убыванию стоимости", "По возрастанию стоимости"};
        /// <summary>
        /// Index 0 applies no filter; indices 1 to 3 match the discount bands tested in Sett.
        /// </summary>
        List<string> filtList = new List<string>() { "Без фильтрации", "0-10%", "11-14%", "15% >"};
        List<Order> orders = new List<Order>();
        public OrderNew(User userSign)
        {
            InitializeComponent();
            user = userSign;       
            // Roles 2 and 3 load every order with its customer; role 1 loads only its own. For any
            // other role, orders stays empty and the list box source is left unset.
            if (userSign.UserRole == 2 || userSign.UserRole == 3)
            {
                orders = BaseClass.C_Base.Order.Include(x => x.PointsOfIssue).Include(x => x.User).Include(x => x.OrderProduct).ToList();
                LB_OrderProduct.ItemsSource = orders;
            }
            else if (userSign.UserRole == 1)
            {
                orders = BaseClass.C_Base.Order.Include(x => x.PointsOfIssue).Where(x => x.UserID == userSign.UserID).Include(x => x.OrderProduct).ToList();
                LB_OrderProduct.ItemsSource = orders;
            }
            Sort.ItemsSource = sortList; Sort.SelectedItem = sortList[0];
            Filt.ItemsSource = filtList; Filt.SelectedItem = filtList[0];
        }

        private void UserOrder_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock tb = (TextBlock)sender;
            // tb.Uid carries a user id compared as a string; customer names are filled only for
            // roles 2 and 3.
            if (tb.Uid != null && (user.UserRole == 2 || user.UserRole == 3))
            {
                User usr = BaseClass.C_Base.User.FirstOrDefault(x => x.UserID.ToString() == tb.Uid);
                // Builds surname plus initials, adding the patronymic initial and its dot only
                // when the patronymic is non-empty.
                tb.Text = string.Format("Заказчик: {0} {1}.{2}", usr.UserSurname, usr.UserName[0], usr.UserPatronymic != null && usr.UserPatronymic != string.Empty ? string.Format("{0}.", usr.UserPatronymic[0]) : "");
            }
        }

        private void B_Back_Click(object sender, RoutedEventArgs e)
        {
            // Replaces both application-wide entries with empty collections before returning to
            // the products page.
            Application.Current.Properties["ListOrderUser"] = new List<Product>();
            Application.Current.Properties["ListOrderCountUser"] = new Dictionary<string, int>();
            FrameClass.C_Frame.Navigate(new Pages.ProductsPage(user));
        }

        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock tb = (TextBlock)sender;
            // tb.Uid holds the order id; when a delivery date exists, the bound text is left
            // unchanged.
            var order = BaseClass.C_Base.Order.FirstOrDefault(x => x.OrderID.ToString() == tb.Uid);
            if (!order.OrderDeliveryDate.HasValue)
            {
                tb.Text = "Дата выдачи не указана";
                tb.Foreground = new SolidColorBrush(Color.FromRgb(235, 156, 0));
            }
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // ClickCount above 1 means a double click, which opens the card of the list box's
            // currently selected order.
            if (e.ClickCount > 1)
            {
                FrameClass.C_Frame.Navigate(new Pages.OrderCard(user, ((Order)LB_OrderProduct.SelectedItem).OrderID));
            }
        }

        private void TB_StatusOrder_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock tb = (TextBlock)sender;
            var order = BaseClass.C_Base.Order.FirstOrDefault(x => x.OrderID.ToString() == tb.Uid);
            // Status 2 is shown as new in green; any other value is shown as completed in red.
            if (order.OrderStatus == 2)
            {
                tb.Text = "Статус: Новый"; tb.Foreground = new SolidColorBrush(Color.FromRgb(73,140,81));
            }
            else
            {
                tb.Text = "Статус: Завершен"; tb.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
            }
        }

        private void Border_Loaded(object sender, RoutedEventArgs e)
        {
            Border brd = (Border)sender;
            // The border's Uid is the order id; a single product with fewer than 3 in stock turns
            // the border orange, otherwise it keeps its default brush.
            var orderProducts = BaseClass.C_Base.OrderProduct.Where(x => x.OrderID.ToString() == brd.Uid).ToList();
            foreach (OrderProduct opItem in orderProducts)
            {
                var pr = BaseClass.C_Base.Product.FirstOrDefault(x => x.ProductArticleNumber == opItem.ProductArticleNumber);
                if (pr.ProductQuantityInStock < 3)
                    brd.BorderBrush = new SolidColorBrush(Color.FromRgb(255, 140, 0));
            }
        }

        private void Sort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Sett();
        }

        private void Filt_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Sett();
        }

        /// <summary>
        /// Recomputes Cost and Discount for the current orders, then reloads, filters and sorts by
        /// the two combo box indices.
        /// </summary>
        void Sett()
        {
            // подсчет скидки
            foreach (Order od in orders)
            {
                decimal costFull = 0, costNew = 0;
                var op = BaseClass.C_Base.OrderProduct.Where(x => x.OrderID == od.OrderID).ToList();
                foreach (OrderProduct opItem in op)
                {
                    var pr = BaseClass.C_Base.Product.FirstOrDefault(x => x.ProductArticleNumber == opItem.ProductArticleNumber);
                    costFull += pr.ProductCost * opItem.ProductCount;
                    // A null or zero discount adds the full price to costNew.
                    if (pr.ProductDiscountAmount != null && pr.ProductDiscountAmount != 0)
                        costNew += (pr.ProductCost - pr.ProductCost * ((decimal)pr.ProductDiscountAmount / 100)) * opItem.ProductCount;
                    else
                        costNew += pr.ProductCost * opItem.ProductCount;
                }
                od.Cost = costNew;
                // Discount is the percent saved against the undiscounted sum costFull. Example: one
                // product costing 100 with 20% off, count 2, gives costFull = 200, costNew = 160,
                // Discount = 20. An order with no lines has costFull = 0 and no discount.
                od.Discount = costFull == 0 ? 0 : Math.Round(((1 - (costNew / costFull))) * 100, 2);
            }
            
            // The reload repeats the constructor's role rules, so filtering and sorting start from
            // the full set each time.
            if (user.UserRole == 2 || user.UserRole == 3)
                orders = BaseClass.C_Base.Order.Include(x => x.PointsOfIssue).Include(x => x.User).Include(x => x.OrderProduct).ToList();
            else if (user.UserRole == 1)
                orders = BaseClass.C_Base.Order.Include(x => x.PointsOfIssue).Where(x => x.UserID == user.UserID).Include(x => x.OrderProduct).ToList();
            // Bands: index 1 keeps discount up to 10, index 2 above 10 and below 15, index 3 from
            // 15 up; 0 or -1 filters nothing.
            switch (Filt.SelectedIndex)
            {
                case 1:
                    orders = orders.Where(x => x.Discount <= 10).ToList();
                    break;
                case 2:
                    orders = orders.Where(x => x.Discount > 10 && x.Discount < 15).ToList();
                    break;
                case 3:
                    orders = orders.Where(x => x.Discount >= 15).ToList();
                    break;
            }
            switch (Sort.SelectedIndex)
            {
                case 1:
                    orders = orders.OrderByDescending(x => x.Cost).ToList();
                    LB_OrderProduct.ItemsSource = orders;
                    break;
                case 2:
                    orders = orders.OrderBy(x => x.Cost).ToList();
                    LB_OrderProduct.ItemsSource = orders;
                    break;
            }
            // Runs for every sort index, so the filtered list is bound even when no sort case
            // applies.
            LB_OrderProduct.ItemsSource = orders;
        }


    }
}
