/*
 * Shows an order as a product list in one of two modes, chosen by the constructor and recorded in
 * the state flag. In cart mode it works on the cart and quantity dictionary shared through the
 * application properties: the user changes quantities, removes lines, picks a pickup point and
 * places the order, optionally saving a PDF receipt. In edit mode it loads an existing order's
 * lines into lists of its own and lets users with role 2 or higher change the status and delivery
 * date. Loaded handlers for each row and panel read the element's Uid as the article number and
 * use the state flag to show or hide controls. Every quantity change or removal calls ItogoSkidka
 * to refresh the total and overall discount.
 */
using Sessioa.Classes;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using Sessioa.BaseModel;


namespace Sessioa.Pages
{
    /// <summary>
    /// Логика взаимодействия для OrderCard.xaml
    /// </summary>
    public partial class OrderCard : Page
    {
        /// <summary>
        /// In cart mode this is the same list object stored in the application properties, so
        /// removing items here also changes the shared cart; edit mode holds its own list.
        /// </summary>
        List<Product> products = (List<Product>)Application.Current.Properties["ListOrderUser"];
        /// <summary>
        /// Pickup points and statuses are read once when the page is built; edit mode indexes into
        /// both lists by ID minus one.
        /// </summary>
        List<PointsOfIssue> points = BaseClass.C_Base.PointsOfIssue.ToList();
        List<StatusOrder> statesOrder = BaseClass.C_Base.StatusOrder.ToList();
        /// <summary>
        /// Maps article number to quantity and, in cart mode, is shared with the products page
        /// through the application properties; every quantity lookup on this page matches on the
        /// article number.
        /// </summary>
        Dictionary<string, int> keyValuePairs = (Dictionary<string, int>)Application.Current.Properties["ListOrderCountUser"];
        /// <summary>
        /// orderEdit is set only by the edit-mode constructor and is the entity later changed and
        /// saved by B_Save_Click.
        /// </summary>
        User user = null; Order orderEdit = null;
        /// <summary>
        /// False means cart mode and true means edit mode; the Loaded handlers and both buttons
        /// branch on it.
        /// </summary>
        bool state = false;
        /// <summary>
        /// Static, so it holds the path of the last receipt written by any instance of this page.
        /// </summary>
        public static string filePath = "";
        public OrderCard(User userSign)
        {  
            InitializeComponent();

            user = userSign;            
            LB_ProductsOrder.ItemsSource = products;
            // The number shown is the highest existing OrderID plus one and needs at least one
            // order to exist; it is not passed to the order created on save.
            OrderTitle.Text = $"Заказ #{BaseClass.C_Base.Order.OrderByDescending(x => x.OrderID).First().OrderID + 1}";

            // запоминаем товары в корзине.
            // Quantities are seeded at 1 when the dictionary is empty; otherwise products added
            // since get 1 and counts carried back from the products page are kept.
            if (keyValuePairs.Count == 0)
                foreach (var item in products)
                    keyValuePairs.Add(item.ProductArticleNumber ?? "", 1);
            else
            {
                // Dictionary.Add throws when the article number is already a key, and the empty
                // catch swallows that, so an existing count stays as it is.
                foreach (var item in products)
                {
                    try { keyValuePairs.Add(item.ProductArticleNumber ?? "", 1); } catch { };
                }
            }

            // SelectedValuePath is PointID, and B_Save_Click reads the PointID of the selected
            // point when it builds the order.
            CB_Punkt.ItemsSource = points;      // выборка на оформление заказа
            CB_Punkt.DisplayMemberPath = "PointName";
            CB_Punkt.SelectedValuePath = "PointID";
            ItogoSkidka(); // скидка заказа
        }

        // для смены статуса заказа
        public OrderCard(User userSign, int order_ID) 
        {
            InitializeComponent();
            
            state = true;
            user = userSign;
            // The viewed order's lines go into lists of this page's own, not into the shared cart.
            products = new List<Product>();
            keyValuePairs = new Dictionary<string, int>();

            // Users with a role below 2 can view the order but get no save button.
            if (user.UserRole < 2)
                B_Save.Visibility = Visibility.Hidden;

            orderEdit = BaseClass.C_Base.Order.FirstOrDefault(x => x.OrderID == order_ID);
            OrderTitle.Text = $"Заказ #{orderEdit.OrderID}";         

            if (orderEdit != null)
                foreach (var item in BaseClass.C_Base.OrderProduct.Where(x => x.OrderID == orderEdit.OrderID).ToList())
                {
                    products.Add(item.Product);
                    // Add throws when the order repeats an article number, so the catch keeps the
                    // count first read for it.
                    try { keyValuePairs.Add(item.Product.ProductArticleNumber ?? "", item.ProductCount); } catch { };
                }
              
            LB_ProductsOrder.ItemsSource = products;

            B_Save.Content = "Сохранить";
            CB_Punkt.Visibility = Visibility.Hidden;
            TB_Punkt.Visibility = Visibility.Visible;
            // Indexing by pickup point ID minus one assumes the points are listed in ID order from
            // 1; for example, point 3 reads index 2.
            TB_Punkt.Text = points[orderEdit.OrderPickupPoint - 1].PointName ?? "";

            StateOrder.ItemsSource = statesOrder; // выпадающий список состояния заказа
            StateOrder.DisplayMemberPath = "StatusTitle"; 
            StateOrder.SelectedValuePath = "StatusId";
            // The status is picked the same way, with status N taken from index N-1 of the status
            // list.
            StateOrder.SelectedItem = statesOrder[BaseClass.C_Base.Order.FirstOrDefault(x => x.OrderID == order_ID).OrderStatus - 1];

            // если закрыта выдачу
            if (orderEdit.OrderDeliveryDate != null) 
                DP_Order.SelectedDate = orderEdit.OrderDeliveryDate;

            // The issue code is shown only in edit mode, because OrderCode_Loaded hides it in cart
            // mode.
            OrderCode.Text = $"Код выдачи: {orderEdit.IssueCode}";
            ItogoSkidka(); // скидка заказа
        }
        
        // проверка на акционный товар
        private void countPr_Loaded(object sender, RoutedEventArgs e)
        {
            // The Uid of each row element holds the product's article number, and every per-row
            // handler looks the product up by it.
            TextBlock txtBlock = (TextBlock)sender;
            Product product = BaseClass.C_Base.Product.FirstOrDefault(x => x.ProductArticleNumber == txtBlock.Uid);
            // если товар со скидкой, то обычная цена перечержкивается, если нет- не перечерквается.
            if (product.ProductDiscountAmount != null)
                txtBlock.TextDecorations = TextDecorations.Strikethrough;
        }

        // высчитывание цены товара со скидкой через %
        private void countDPr_Loaded(object sender, RoutedEventArgs e)
        {
            // The discount is stored as a percentage, so it is divided by 100.
            const int d = 100;  // 100%
            TextBlock txtBlock = (TextBlock)sender;
            Product product = BaseClass.C_Base.Product.FirstOrDefault(x => x.ProductArticleNumber == txtBlock.Uid);
            if (product.ProductDiscountAmount!= null)
            {
                txtBlock.Visibility = Visibility.Visible;
                // Example: cost 500 and discount 20 give 500 - 500*20/100 = 400 ₽.
                txtBlock.Text = $" {(double)(product.ProductCost - (product.ProductCost * product.ProductDiscountAmount) / d)} ₽";
            }
        }

        // высчитывание скидки, если товар со скидкой
        private void Discount_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock txtBlock = (TextBlock)sender;
            Product product = BaseClass.C_Base.Product.FirstOrDefault(x => x.ProductArticleNumber == txtBlock.Uid);
            if (product.ProductDiscountAmount != null)
            {
                txtBlock.Visibility = Visibility.Visible;
                // Shown only for discounted products; other products keep the element's default
                // visibility from the markup.
                txtBlock.Text = $"Скидка {product.ProductDiscountAmount}%";
            }
        }

        // если режим оформления заказа
        private void B_Back_Click(object sender, RoutedEventArgs e)
        {
            if (!state)
            {
                // Writes the basket and its counts back (a save stopped by a check has already
                // replaced both), so that the products page and a later visit here keep them.
                Application.Current.Properties["ListOrderUser"] = products;
                Application.Current.Properties["ListOrderCountUser"] = keyValuePairs;
                // A new ProductsPage is built, so it reads the cart just written back.
                FrameClass.C_Frame.Navigate(new ProductsPage(user));
            }
            else
            {
                // In edit mode the shared cart is reset, as the orders page's own Back does.
                Application.Current.Properties["ListOrderCountUser"] =
                    new Dictionary<string, int>();
                Application.Current.Properties["ListOrderUser"] =
                    new List<Product>();
                FrameClass.C_Frame.Navigate(new OrderNew(user));
            }
        }

        // если режим оформления заказа
        private void B_Save_Click(object sender, RoutedEventArgs e)
        {
            if (!state) // если сохранение заказа
            {
                // Only the application properties are emptied here; this page's fields still refer
                // to the old list and dictionary, so the lines saved below come from them.
                Application.Current.Properties["ListOrderUser"] = new List<Product>();
                Application.Current.Properties["ListOrderCountUser"] = new Dictionary<string, int>();
                if (CB_Punkt.SelectedIndex == -1) 
                    MessageBox.Show("Выберите пункт выдачи.", "Предупреждение", MessageBoxButton.OK, MessageBoxImage.Warning);
                else
                {
                    try
                    {                     
                        Random random = new Random();
                        // Random.Next excludes its upper bound, so the code is between 100 and
                        // 998.
                        int code = random.Next(100, 999); 
                                             
                        Order newOrder = new Order()
                        {
                            OrderStatus = 2,
                            OrderDate = DateTime.Now,
                            OrderPickupPoint = ((PointsOfIssue)CB_Punkt.SelectedItem).PointID,
                            UserID = user.UserID,
                            IssueCode = code
                        };
                        BaseClass.C_Base.Order.Add(newOrder);
                        // Saving the order first lets Entity Framework fill in its key, which the
                        // order lines below take as their OrderID.
                        BaseClass.C_Base.SaveChanges();

                        // Each dictionary entry becomes one order line, so the dictionary, not the
                        // product list, decides what is saved.
                        foreach (var item in keyValuePairs)
                        {
                            OrderProduct product = new OrderProduct()
                            {
                                OrderID = newOrder.OrderID,
                                ProductArticleNumber = item.Key,
                                ProductCount = item.Value
                            };
                            
                            BaseClass.C_Base.OrderProduct.Add(product);
                        }
                        BaseClass.C_Base.SaveChanges();

                        var q = MessageBox.Show($"Заказ оформлен. Код для выдачи: {code}. Отследить заказ можно в разделе \"Заказы\" на странице товаров.\nСохранить чек в pdf?",
                            "Уведомление", MessageBoxButton.YesNo, MessageBoxImage.Information);
                        if (q == MessageBoxResult.Yes)
                        {
                            SaveFileDialog saveFileDialog = new SaveFileDialog();
                            saveFileDialog.FileName = $"Талон #{newOrder.OrderID}.pdf";
                            saveFileDialog.DefaultExt = ".pdf";
                            saveFileDialog.Filter = "PDF documents (.pdf)|*.pdf";
                           
                            if (saveFileDialog.ShowDialog() == true)
                            {
                                try
                                {
                                    decimal fullcost = 0, costorder = 0;
                                    // The receipt totals are recomputed from the saved lines.
                                    // Example: one line of 3 items at 200 with 10% off gives
                                    // fullcost 600, costorder 540 and a discount of 10.00%.
                                    foreach (var opItem in BaseClass.C_Base.OrderProduct.Where(x => x.OrderID == newOrder.OrderID).ToList())
                                    {
                                        Product product = BaseClass.C_Base.Product.FirstOrDefault(x => x.ProductArticleNumber == opItem.ProductArticleNumber);
                                        fullcost += product.ProductCost * opItem.ProductCount;
                                        // A discount of zero is treated like no discount, so the
                                        // undiscounted branch is used.
                                        if (product.ProductDiscountAmount != null && product.ProductDiscountAmount != 0)
                                            costorder += (product.ProductCost - ((product.ProductCost * (int)product.ProductDiscountAmount) / 100)) * opItem.ProductCount;
                                        else
                                            costorder += product.ProductCost * opItem.ProductCount; 
                                    }
                                    newOrder.Cost = costorder;
                                    newOrder.Discount = fullcost == 0 ? 0 : Math.Round((1 - (costorder / fullcost)) * 100, 2); 

                                    filePath = saveFileDialog.FileName;
                                    var document = new Document(); // создание файла pdf
                                    document.AddLanguage("ru-RU");

                                    // The writer must be attached before Open; FileMode.Create
                                    // overwrites any file already at the chosen path.
                                    PdfWriter.GetInstance(document, new FileStream(filePath, FileMode.Create));
                                    document.Open();

                                    // Identity-H is a Unicode encoding, which lets the Cyrillic
                                    // text render in Arial; false means the font is not embedded.
                                    BaseFont baseFont = BaseFont.CreateFont("C:\\Windows\\Fonts\\Arial.ttf", "Identity-H", false);
                                    Font font = new Font(baseFont, 12, Font.NORMAL);

                                    document.Add(new Paragraph($"Заказ #{newOrder.OrderID}", font));
                                    document.Add(new Paragraph($"Дата заказа: {newOrder.OrderDate}", font));
                                    document.Add(new Paragraph("\nСостав заказа:", font));

                                    // Include loads each line's Product in the same query, before
                                    // the lines are numbered from 1 in the receipt.
                                    List<OrderProduct> orderProducts = BaseClass.C_Base.OrderProduct.Include(x => x.Product)
                                        .Where(x => x.OrderID == newOrder.OrderID).ToList();
                                    int i = 1;
                                    foreach (var item in orderProducts)
                                    {
                                        document.Add(new Paragraph($"{i}. " + item.ToString(), font));
                                        i++;
                                    }

                                    document.Add(new Paragraph($"Общая скидка: {newOrder.Discount}%", font));
                                    document.Add(new Paragraph($"Стоимость заказа: {Math.Round(newOrder.Cost,2)} руб.", font));
                                    document.Add(new Paragraph($"Пункт выдачи: " + BaseClass.C_Base.PointsOfIssue
                                        .FirstOrDefault(x => x.PointID == newOrder.OrderPickupPoint).PointName, font));
                                    document.Add(new Paragraph($"Код выдачи: {newOrder.IssueCode}", font));

                                    // Close finishes the document and writes it to the file
                                    // stream.
                                    document.Close();
                                    MessageBox.Show("Документ сохранен", "Уведомление", MessageBoxButton.OK, MessageBoxImage.Information);
                                }
                                catch
                                {
                                    // The order is already stored at this point, so a failed
                                    // receipt shows only this error and navigation still follows.
                                    MessageBox.Show("Не удалось сохранить документ", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                        }
                       
                        // Navigation happens whether or not a receipt was written.
                        FrameClass.C_Frame.Navigate(new ProductsPage(user));
                    }
                    catch 
                    {
                        // Any failure in saving the order or its lines ends here and the page
                        // stays open.
                        MessageBox.Show("что-то сломалось.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            else // если сохранение статуса и даты
            {
                // In edit mode only the status and delivery date are written; the order's lines
                // are not touched.
                orderEdit.OrderStatus = ((StatusOrder)StateOrder.SelectedItem).StatusId;
                // An empty date picker leaves the stored delivery date unchanged, so a set date
                // cannot be cleared here.
                if (DP_Order.SelectedDate != null)
                    orderEdit.OrderDeliveryDate = DP_Order.SelectedDate;
                BaseClass.C_Base.SaveChanges();
                MessageBox.Show("Изменения внесены.", "Уведомление", MessageBoxButton.OK, MessageBoxImage.Information);
                FrameClass.C_Frame.Navigate(new OrderNew(user));
            }
        }
        
        // Уменьшение кол-ва товара в заказе
        private void Back_B_Click(object sender, RoutedEventArgs e)
        {
            Button back = (Button)sender;
            Grid grid = (Grid)back.Parent;
            // The button's parent grid is the row, and its CountProduct text block shows the
            // quantity to update.
            TextBlock countProduct = (TextBlock)grid.FindName("CountProduct");
            Product pr = BaseClass.C_Base.Product.FirstOrDefault(x => x.ProductArticleNumber == back.Uid);
            if (pr != null)
                foreach (var item in keyValuePairs)
                {
                    if (item.Key == back.Uid)
                    {
                        // The quantity never goes below 1; removing a line is left to
                        // DelProduct_Click.
                        if (item.Value > 1)
                        {
                            keyValuePairs[item.Key]--;
                            countProduct.Text = keyValuePairs[item.Key].ToString();
                        }
                        // Breaking right after the change means the loop never moves on over a
                        // dictionary it has just modified.
                        break;
                    }
                }
            // Called after every click, including one that changed nothing, so the totals always
            // match the dictionary.
            ItogoSkidka();
        }

        // Увеличение кол-ва товара в заказе
        private void Next_B_Click(object sender, RoutedEventArgs e)
        {
            Button next = (Button)sender;
            Grid grid = (Grid)next.Parent;
            TextBlock countProduct = (TextBlock)grid.FindName("CountProduct");
            Product pr = BaseClass.C_Base.Product.FirstOrDefault(x => x.ProductArticleNumber == next.Uid);
            if (pr != null)
                foreach (var item in keyValuePairs)
                    if (item.Key == next.Uid)
                    {
                        // There is no upper limit on the quantity.
                        keyValuePairs[item.Key]++;
                        countProduct.Text = keyValuePairs[item.Key].ToString();
                        break;
                    }
            ItogoSkidka();
        }

        // выводим кол-во товара
        private void CountProduct_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock txtBx = (TextBlock)sender;
            if (keyValuePairs.Count > 0)
                foreach (var item in keyValuePairs)
                    if (item.Key == txtBx.Uid)
                    {
                        // A row whose article number is not in the dictionary keeps the text set
                        // in the markup.
                        txtBx.Text = keyValuePairs[item.Key].ToString();
                        break;
                    }
        }

        // Высчитвываем итоговую ск идку
        public void ItogoSkidka()
        {
            decimal costFull = 0, costNew = 0;
            foreach (var item in products)
                foreach (var key in keyValuePairs)
                {
                    if (key.Key == item.ProductArticleNumber)
                    {
                        // costFull is the price without discounts for each product with a quantity
                        // in the dictionary.
                        costFull += item.ProductCost * key.Value;
                    }
                }

            //высчитываем общую цену со скидкой, если она есть
            foreach (var item in products)
                foreach (var key in keyValuePairs)
                    if (key.Key == item.ProductArticleNumber)
                        if (item.ProductDiscountAmount != null)
                            costNew += (item.ProductCost - ((item.ProductCost * (int)item.ProductDiscountAmount) / 100)) * key.Value;
                        else costNew += item.ProductCost * key.Value;

            // Example: costFull 1000 and costNew 850 give a discount of 15.00%; no lines, no discount.
            decimal skidkaCost = costFull == 0 ? 0 : Math.Round(((1 - (costNew / costFull)) * 100), 2);
            TB_ItogoSkidka.Text = $"Скидка {skidkaCost}%";
            // TB_Itogo shows the discounted total, while TB_ItogoSkidka shows the overall
            // percentage saved.
            TB_Itogo.Text = $"{(double)costNew} ₽";
        }

        private void SP_EditOrder_Loaded(object sender, RoutedEventArgs e)
        {
            StackPanel sp = (StackPanel)sender;
            // The status and date panel appears only in edit mode and only for role 2 or higher.
            if (!state || user.UserRole < 2) sp.Visibility = Visibility.Hidden;
        }

        private void Back_B_Loaded(object sender, RoutedEventArgs e)
        {
            Button back = (Button)sender;
            // Quantities of an existing order cannot be changed, so the plus and minus buttons are
            // hidden in edit mode.
            if (state) back.Visibility = Visibility.Hidden;
        }

        private void Next_B_Loaded(object sender, RoutedEventArgs e)
        {
            Button next = (Button)sender;
            if (state) next.Visibility = Visibility.Hidden;
        }

        private void OrderCode_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock txt = (TextBlock)sender;
            // A new order has no issue code yet, so the code is hidden in cart mode.
            if (!state) txt.Visibility = Visibility.Hidden;
        }

        private void DelProduct_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in keyValuePairs)
            {
                // The line removed is the one selected in the list box, looked up again in the
                // context by its article number.
                Product pr = BaseClass.C_Base.Product.FirstOrDefault(x => x.ProductArticleNumber ==
                ((Product)LB_ProductsOrder.SelectedItem).ProductArticleNumber);
                if (item.Key == pr.ProductArticleNumber)
                {
                    // Removing the key and then breaking at once keeps the loop from moving on
                    // over the changed dictionary.
                    keyValuePairs.Remove(item.Key);
                    products.Remove(pr);
                    break;
                }
            }
            // A plain List raises no change events, so the source is cleared and set again to make
            // the list box show the removal.
            LB_ProductsOrder.ItemsSource = null;
            LB_ProductsOrder.ItemsSource = products;
            ItogoSkidka();
        }
    }
}
