/*
 * One mail entry: title, text, expiry, item ID, quantity text and reward type.
 */
using UnityEngine;
using System;

public class MailBoxData {
    public string msgTitle;
    public string msgContent;
    
    public DateTime expDate;
    public string itemContent;
    public string itemQuantity;
    public int itemType;
}
