/*
 * Shows a WPF page for adding a product or editing an existing one, using the shared data context
 * BaseClass.C_Base. When the page is created it loads category, manufacturer and provider lists
 * once. sett binds those lists to the three combo boxes and collects the file names in the Photos
 * folder. The user picks a photo by stepping through that list with two arrow buttons, which share
 * the imActual index and resIm flag with the save handler. Saving checks the inputs in a fixed
 * order, then either inserts a new product or updates the tracked one, and returns to
 * ProductsPage.
 */
using Sessioa.BaseModel;
using Sessioa.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Diagnostics;

namespace Sessioa.Pages
{
    /// <summary>
    /// Interaction logic for ProductCard.xaml
    /// </summary>
    public partial class ProductCard : Page
    {
        User user = null;
        /// <summary>
        /// Product passed in edit mode; only its article number is used later, to look the row up
        /// again in the context when saving.
        /// </summary>
        Product prEdit = null;
        /// <summary>
        /// Relative URIs of the form /Photos/name, filled by sett in directory listing order.
        /// </summary>
        List<string> imagePath = new List<string>();
        /// <summary>
        /// Loaded when the page is constructed; list position doubles as the id, as the edit
        /// constructor and the save handler show.
        /// </summary>
        List<ProductCategory> categories = BaseClass.C_Base.ProductCategory.ToList();
        List<Manufacturer> manufacturersList = BaseClass.C_Base.Manufacturer.ToList();
        List<Provider> providerList = BaseClass.C_Base.Provider.ToList();
        /// <summary>
        /// Index into imagePath of the current photo; -1 means none has been picked yet.
        /// </summary>
        int imActual = -1;
        /// <summary>
        /// true for a new product, false once the edit constructor runs; it picks insert or update
        /// in BT_save_Click.
        /// </summary>
        bool state = true;
        /// <summary>
        /// true while a photo is shown: the product's own, or one picked with the arrows.
        /// </summary>
        bool resIm = false;
        /// <summary>
        /// Add mode: fields start empty, no photo is shown and imActual stays -1.
        /// </summary>
        public ProductCard(User userSign)
        {
            InitializeComponent();
            user = userSign;
            sett();
        }
        /// <summary>
        /// Edit mode: fills the controls from product and locks the article number, since the save
        /// handler finds the row to update by that number.
        /// </summary>
        public ProductCard(User userSign, Product product)
        {
            InitializeComponent();
            state = false;
            prEdit = product;
            user = userSign;
            TB_Articule.Text = product.ProductArticleNumber;
            TB_Articule.IsReadOnly = true;
            TB_Title.Text = product.ProductName;
            TB_Description.Text = product.ProductDescription;
            // Must run before the photo search, which needs imagePath filled.
            sett();
            // Walks imagePath until the product's photo path matches; with three files and a match
            // at the second, imActual ends at 1. With no match the loop still counts every entry,
            // leaving imActual at the last index with resIm false, so nothing is shown.
            foreach(string path in imagePath)
            {
                imActual++;
                if (path == product.ProductPhoto)
                {
                    resIm = true;
                    break;
                }
            }
            if(resIm)
            ImageProd.Source = new BitmapImage(new Uri(imagePath[imActual], UriKind.Relative));
            // Selects by position, so id 3 picks categories[2]; the save handler reverses this
            // with SelectedIndex + 1, and both rely on the n-th loaded row having id n.
            CategoryProd.SelectedItem = categories[product.ProductCategory - 1];
            ManufacturedProd.SelectedItem = manufacturersList[product.ProductManufacturer - 1];
            ProviderProd.SelectedItem = providerList[product.ProductProvider - 1];
            TB_Price.Text = product.ProductCost.ToString();
            // A null discount leaves the box empty, which the save handler treats as no discount.
            if (product.ProductDiscountAmount != null)
                TB_Discount.Text = product.ProductDiscountAmount.ToString();
            TB_Count.Text = product.ProductQuantityInStock.ToString();
        }
        /// <summary>
        /// Called by both constructors; each call appends to imagePath rather than replacing it.
        /// </summary>
        public void sett()
        {
            // The folder is resolved against the current working directory.
            foreach(System.IO.FileInfo file in (new System.IO.DirectoryInfo(System.IO.Directory.GetCurrentDirectory() + "\\Photos")).GetFiles())
            {
                imagePath.Add("/Photos/" + file.Name);
                Debug.Write(file.Name);
                
            }
            CategoryProd.ItemsSource = categories;
            CategoryProd.DisplayMemberPath = "CategoryTitle";
            CategoryProd.SelectedValuePath = "CategoryId";
            ManufacturedProd.ItemsSource = manufacturersList;
            ManufacturedProd.DisplayMemberPath = "Manufacturer1";
            ManufacturedProd.SelectedValuePath = "ManufacturerId";
            ProviderProd.ItemsSource = providerList;
            ProviderProd.DisplayMemberPath = "Provider1";
            ProviderProd.SelectedValuePath = "ProviderId";
        }
        private void BT_save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Anchored, so the whole text must have the form А000А0.
                Regex rgArt = new Regex("^[A-z][0-9]{3}[A-z][0-9]$");
                // This only requires at least one digit somewhere, so each numeric field is also
                // parsed before its message is chosen.
                Regex rgint = new Regex(@"(\d)");
                // The checks run in order and only the first failing one shows its message;
                // nothing is saved unless all pass. Discount is optional, but when present must be
                // an integer from 0 to 99.
                if (TB_Articule.Text.Length < 1)
                    MessageBox.Show("Укажите артикул.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                else if (!rgArt.IsMatch(TB_Articule.Text))
                    MessageBox.Show("Неверный формат артикула. Пример: А000А0. Используются латинские буквы.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                else if (TB_Price.Text.Length < 1)
                    MessageBox.Show("Укажите стоимость.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                else if (!rgint.IsMatch(TB_Price.Text) || !double.TryParse(TB_Price.Text, out _))
                    MessageBox.Show("Неверный формат стоимости. Все символы должны быть целочисленными.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                else if (Convert.ToDouble(TB_Price.Text) < 1d || !(double.TryParse(TB_Price.Text, out _)))
                    MessageBox.Show("Стоимость не может быть меньше 1.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                else if ((TB_Discount.Text != string.Empty) && (!rgint.IsMatch(TB_Discount.Text) || (!int.TryParse(TB_Discount.Text, out _))))
                    MessageBox.Show("Неверный формат скидки. Все символы должны быть целочисленными.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                else if ((TB_Discount.Text != string.Empty) && ((Convert.ToInt32(TB_Discount.Text) > 99) || (Convert.ToInt32(TB_Discount.Text) < 0)))
                    MessageBox.Show("Такая скидка не может быть применена. Скидка не может быть больше 99 и меньше 0.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                else if (TB_Count.Text.Length < 1)
                    MessageBox.Show("Укажите количество товара.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                else if (!rgint.IsMatch(TB_Count.Text) || !int.TryParse(TB_Count.Text, out _))
                    MessageBox.Show("Неверный формат количества товара. Все символы должны быть целочисленными.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                else if (Convert.ToInt32(TB_Count.Text) < 1)
                    MessageBox.Show("Количество товара не может быть меньше 1.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                else if (TB_Title.Text.Length < 1)
                    MessageBox.Show("Заполните поле с названием товара.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                else if (TB_Description.Text.Length < 1)
                    MessageBox.Show("Заполните поле с описанием.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                else if (CategoryProd.SelectedItem == null)
                    MessageBox.Show("Категория товара не выбрана.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                else if (ManufacturedProd.SelectedItem == null)
                    MessageBox.Show("Производитель товара не выбран.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                else if (ProviderProd.SelectedItem == null)
                    MessageBox.Show("Поставщик товара не выбран.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                else
                {
                    if(state)
                    {
                        // New row: ids come from combo positions, so the first manufacturer in the
                        // list becomes 1.
                        Product product = new Product()
                        {
                            ProductArticleNumber = TB_Articule.Text,
                            ProductName = TB_Title.Text,
                            ProductDescription = TB_Description.Text,
                            ProductCategory = CategoryProd.SelectedIndex + 1,
                            ProductManufacturer = ManufacturedProd.SelectedIndex + 1,
                            ProductProvider = ProviderProd.SelectedIndex + 1,
                            ProductCost = Convert.ToDecimal(TB_Price.Text),
                            ProductQuantityInStock = Convert.ToInt32(TB_Count.Text)
                        };
                        // In add mode imActual leaves -1 only after an arrow click, so the photo
                        // stays unset until the user browses.
                        if (imActual != -1)
                            product.ProductPhoto = imagePath[imActual];
                        if (TB_Discount.Text.Length > 0)
                        {
                            // Validation already limited the value to 0..99, which fits in a byte.
                            product.ProductDiscountAmount = Convert.ToByte(TB_Discount.Text);
                        }
                        bool exists = false;
                        // Every product is loaded and compared; exists blocks the insert if any
                        // existing article number matches.
                        foreach(Product existing in BaseClass.C_Base.Product.ToList())
                        {
                            // No break, so scanning continues, but a match sets exists and the row
                            // is not added.
                            if (existing.ProductArticleNumber == product.ProductArticleNumber)
                            {
                                MessageBox.Show("Продукт с таким артикулом уже существует.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                                exists = true;
                            }
                        }
                        if(!exists)
                        {
                            // SaveChanges writes the insert; a database failure goes to the catch
                            // below.
                            BaseClass.C_Base.Product.Add(product);
                            BaseClass.C_Base.SaveChanges();
                            MessageBoxResult result = MessageBox.Show("Продукт добавлен", "Уведомление", MessageBoxButton.OK, MessageBoxImage.Information);
                            if (result == MessageBoxResult.OK)
                                FrameClass.C_Frame.Navigate(new ProductsPage(user));
                        }
                    }
                    else
                    {
                        // Looks the row up again by article number so the change is made on an
                        // entity tracked by C_Base, which SaveChanges then writes; the article box
                        // is read-only in this mode, so the number assigned next is the same one.
                        Product product = BaseClass.C_Base.Product.FirstOrDefault(x => x.ProductArticleNumber == prEdit.ProductArticleNumber);
                        product.ProductArticleNumber = TB_Articule.Text;
                        product.ProductName = TB_Title.Text;
                        product.ProductDescription = TB_Description.Text;
                        product.ProductCategory = CategoryProd.SelectedIndex + 1;
                        product.ProductManufacturer = ManufacturedProd.SelectedIndex + 1;
                        product.ProductProvider = ProviderProd.SelectedIndex + 1;
                        product.ProductCost = Convert.ToDecimal(TB_Price.Text);
                        product.ProductQuantityInStock = Convert.ToInt32(TB_Count.Text);
                        // Without a browsed or matched photo the stored path is left unchanged.
                        if(resIm)
                        product.ProductPhoto = imagePath[imActual];
                        // Unlike add mode, an empty box clears any existing discount.
                        if (TB_Discount.Text.Length > 0)
                        {
                            product.ProductDiscountAmount = Convert.ToByte(TB_Discount.Text);
                        }
                        else
                            product.ProductDiscountAmount = null;
                        BaseClass.C_Base.SaveChanges();
                        MessageBoxResult result = MessageBox.Show("Продукт изменен", "Уведомление", MessageBoxButton.OK, MessageBoxImage.Information);
                        if (result == MessageBoxResult.OK)
                            FrameClass.C_Frame.Navigate(new ProductsPage(user));
                    }
                }
            }
            catch
            {
                // Any exception in validation or saving, such as a price that parses as double but
                // is beyond decimal range, ends here with a generic message and no navigation.
                MessageBox.Show("Неизвестная ошибка.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void BT_Back_Click(object sender, RoutedEventArgs e)
        {
            // Leaves without saving, so anything typed on this page is discarded.
            FrameClass.C_Frame.Navigate(new ProductsPage(user));
        }

        /// <summary>
        /// Steps backward and wraps: with three photos, index 0 or -1 goes to 2, and 2 goes to 1.
        /// Requires sett to have found at least one photo.
        /// </summary>
        private void BackIm_Click(object sender, RoutedEventArgs e)
        {
            if (imActual == 0 || imActual == -1)
                imActual = imagePath.Count - 1;
            else
                imActual--;
            resIm = true;
            ImageProd.Source = new BitmapImage(new Uri(imagePath[imActual], UriKind.Relative));
        }

        /// <summary>
        /// Steps forward and wraps: with three photos, index 2 or -1 goes to 0.
        /// </summary>
        private void NextIm_Click(object sender, RoutedEventArgs e)
        {
            if (imActual == imagePath.Count - 1 || imActual == -1)
                imActual = 0;
            else
                imActual++;
            // Marks a photo as chosen so an edit save stores it.
            resIm = true;
            ImageProd.Source = new BitmapImage(new Uri(imagePath[imActual], UriKind.Relative));
        }
    }
}
