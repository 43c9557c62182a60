/*
 * Checks the program's Entity Framework queries by rendering each one to SQL text with ToString
 * and asserting on its joins, filters and selected columns. Each query test opens a BaseU context
 * in a using block, so the context is disposed when the block ends. A further test reads the
 * schema script BaseU.sql from the test output folder and checks it against the store model
 * embedded as BaseU.ssdl, table by table and column by column.
 */
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Sessioa.BaseModel;
using Xunit;

namespace Sessioa.Tests
{
    /// <summary>
    /// The pages' own queries through the program's context, translated to SQL without a database.
    /// </summary>
    public class BaseUTests
    {
        [Fact]
        public void CatalogueJoinsManufacturersAndSearchesByName()
        {
            using (var db = new BaseU())
            {
                // The Include becomes an INNER JOIN in which Extent1 is Product and Extent2 is
                // Manufacturer.
                string catalogue = db.Product.Include(x => x.Manufacturer).ToString();
                Assert.Contains("INNER JOIN [dbo].[Manufacturer] AS [Extent2] ON [Extent1].[ProductManufacturer] = [Extent2].[ManufacturerId]", catalogue);
                Assert.Contains("[Extent2].[Manufacturer] AS [Manufacturer]", catalogue);

                string text = "Ручка";
                // Only the column side is asserted to become LOWER(...); the captured text is not
                // checked.
                string search = db.Product.Where(x => x.ProductName.ToLower().Contains(text.ToLower())).ToString();
                Assert.Contains("FROM [dbo].[Product]", search);
                Assert.Contains("LOWER([Extent1].[ProductName])", search);
            }
        }

        [Fact]
        public void OrdersLoadPointsCustomersAndLinesWithProducts()
        {
            using (var db = new BaseU())
            {
                // Pickup points come in through an INNER JOIN, while user and lines come through
                // LEFT OUTER JOINs, and the Extent numbers follow the Include order.
                string all = db.Order.Include(x => x.PointsOfIssue).Include(x => x.User).Include(x => x.OrderProduct).ToString();
                Assert.Contains("INNER JOIN [dbo].[PointsOfIssue] AS [Extent2] ON [Extent1].[OrderPickupPoint] = [Extent2].[PointID]", all);
                Assert.Contains("LEFT OUTER JOIN [dbo].[User] AS [Extent3] ON [Extent1].[UserID] = [Extent3].[UserID]", all);
                Assert.Contains("LEFT OUTER JOIN [dbo].[OrderProduct] AS [Extent4] ON [Extent1].[OrderID] = [Extent4].[OrderID]", all);

                int userId = 1;
                string own = db.Order.Include(x => x.PointsOfIssue).Where(x => x.UserID == userId).Include(x => x.OrderProduct).ToString();
                // The captured local becomes the parameter @p__linq__0 rather than a literal, so
                // the assertion pins the parameter name and not the value 1.
                Assert.Contains("WHERE [Extent1].[UserID] = @p__linq__0", own);

                int orderId = 1;
                string lines = db.OrderProduct.Include(x => x.Product).Where(x => x.OrderID == orderId).ToString();
                // Order lines join products on the string article number rather than on an integer
                // id.
                Assert.Contains("INNER JOIN [dbo].[Product] AS [Extent2] ON [Extent1].[ProductArticleNumber] = [Extent2].[ProductArticleNumber]", lines);
                Assert.Contains("[Extent1].[ProductCount]", lines);
            }

            // Built without a context; ToString reads Product.ProductName, so leaving Product null
            // would throw.
            var line = new OrderProduct { ProductArticleNumber = "A112T4", ProductCount = 2, Product = new Product { ProductName = "Тетрадь" } };
            Assert.Equal("Тетрадь (A112T4), 2 шт.", line.ToString());
        }

        [Fact]
        public void SignInAndTheCardsListsReadTheirTables()
        {
            using (var db = new BaseU())
            {
                string login = "client";
                // The login is sent as a parameter, and the password column is among those
                // selected.
                string signIn = db.User.Where(x => x.UserLogin == login).ToString();
                Assert.Contains("FROM [dbo].[User]", signIn);
                Assert.Contains("WHERE [Extent1].[UserLogin] = @p__linq__0", signIn);
                Assert.Contains("[Extent1].[UserPassword]", signIn);

                // Whole-table reads for the lookup lists, each asserting only that its display
                // column is selected.
                Assert.Contains("[Extent1].[CategoryTitle] AS [CategoryTitle]", db.ProductCategory.ToString());
                Assert.Contains("[Extent1].[Manufacturer] AS [Manufacturer]", db.Manufacturer.ToString());
                Assert.Contains("[Extent1].[Provider] AS [Provider]", db.Provider.ToString());
                Assert.Contains("[Extent1].[PointName] AS [PointName]", db.PointsOfIssue.ToString());
                Assert.Contains("[Extent1].[StatusTitle] AS [StatusTitle]", db.StatusOrder.ToString());
            }
        }

        [Fact]
        public void SchemaScriptCreatesEveryTableAndColumnOfTheStoreModel()
        {
            // File.ReadAllText throws if BaseU.sql is not in the test output folder.
            string script = File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "BaseU.sql"));
            XDocument store;
            // The resource must be named exactly BaseU.ssdl, because another name returns null and
            // Load then throws.
            using (var ssdl = typeof(BaseU).Assembly.GetManifestResourceStream("BaseU.ssdl"))
                store = XDocument.Load(ssdl);
            // Elements are looked up in the SSDL's own namespace, whatever version that namespace
            // is.
            XNamespace ns = store.Root.Name.Namespace;

            foreach (var entity in store.Root.Elements(ns + "EntityType"))
            {
                string table = entity.Attribute("Name").Value;
                // Lazy .*? with Singleline captures the column list up to the first newline
                // followed by ");". For the table Product, group 1 holds everything after "CREATE
                // TABLE [dbo].[Product] (".
                var create = Regex.Match(script, @"CREATE TABLE \[dbo\]\.\[" + table + @"\] \((.*?)\n\);", RegexOptions.Singleline);
                Assert.True(create.Success, "no table " + table);
                foreach (var property in entity.Elements(ns + "Property"))
                {
                    string column = property.Attribute("Name").Value;
                    // The column must begin an indented line, so a name that appears only inside a
                    // constraint line does not count.
                    Assert.True(Regex.IsMatch(create.Groups[1].Value, @"\n\s+\[" + column + @"\] "), table + " has no column " + column);
                }
            }
        }
    }
}
