/*
 * Entity for one order row, holding its status, dates, pickup point, optional user and issue code,
 * with navigation to its lines, status, pickup point and user.
 */
namespace Sessioa.BaseModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations.Schema;

    public partial class Order
    {
        /// <summary>
        /// The line set starts empty, so a new order can take lines without a null check.
        /// </summary>
        public Order()
        {
            this.OrderProduct = new HashSet<OrderProduct>();
        }
    
        public int OrderID { get; set; }
        public int OrderStatus { get; set; }
        public System.DateTime OrderDate { get; set; }
        public Nullable<System.DateTime> OrderDeliveryDate { get; set; }
        public int OrderPickupPoint { get; set; }
        /// <summary>
        /// A null UserID lets an order exist with no user attached.
        /// </summary>
        public Nullable<int> UserID { get; set; }
        public int IssueCode { get; set; }
    
        public virtual ICollection<OrderProduct> OrderProduct { get; set; }
        public virtual PointsOfIssue PointsOfIssue { get; set; }
        public virtual StatusOrder StatusOrder { get; set; }
        public virtual User User { get; set; }
        /// <summary>
        /// Cost and Discount aren't mapped to columns, so EF never loads or saves them and they
        /// start at zero on each loaded order.
        /// </summary>
        [NotMapped]
        public decimal Cost { get; set; }
        [NotMapped]
        public decimal Discount { get; set; }
    }
}
