/*
 * Extends ItemDetails with the id of the item it describes.
 */
using System;

namespace SollaRo.Razl.Service.Models
{
    public class ItemDetailsEx : ItemDetails
    {
        public Guid ItemId { get; set; }
    }
}
