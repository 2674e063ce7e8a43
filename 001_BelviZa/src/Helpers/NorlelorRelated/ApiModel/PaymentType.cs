/*
 * Describes a payment type by id, name and description, with an optional process time and an
 * optional expire value.
 */
using System;

namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class PaymentType
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime ? ProcessTime { get; set; }
        public int? Expire { get; set; }
    }
}
