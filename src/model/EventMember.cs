/*
 * Property bags for an event member and for one custom field value. EventMember mixes non-nullable
 * value types (id, eventID, payState, signin) with nullable ones. Only the nullable properties can
 * tell an absent value from zero. The tests map JSON onto it: unparsable numbers and the text
 * "null" become null.
 */
using System;

namespace brasalio.model
{
    public class EventMember
    {
        public int id { get; set; }
        public string address { get; set; }
        public string birthday { get; set; }
        public string cardNo { get; set; }
        public string city { get; set; }
        public string company { get; set; }
        public string companyTel { get; set; }
        public string complaintState { get; set; }
        public string contectPerson { get; set; }
        public string contectTel { get; set; }
        public int? coupon { get; set; }
        public DateTime? createDate { get; set; }
        public string cuntry { get; set; }
        public string customVal { get; set; }
        public DateTime? delete_date { get; set; }
        public string department { get; set; }
        public int? discount { get; set; }
        public string email { get; set; }
        public bool? emailNotice { get; set; }
        public int? emailTaskid { get; set; }
        public string eName { get; set; }
        public bool? enrollUser { get; set; }
        public int eventID { get; set; }
        public string fax { get; set; }
        public bool? flag { get; set; }
        public string group { get; set; }
        public string groupid { get; set; }
        public string hashcode { get; set; }
        public string headship { get; set; }
        public string homeTel { get; set; }
        public string hospital { get; set; }
        public string IDCard { get; set; }
        public string industry { get; set; }
        public int? insertBy { get; set; }
        public string kaochang { get; set; }
        public int? main_user { get; set; }
        public string memberID { get; set; }
        public string miID { get; set; }
        public string mobile { get; set; }
        public string name { get; set; }
        public int? orderid { get; set; }
        public string otherEmail { get; set; }
        public string password { get; set; }
        /// <summary>
        /// This is a byte, so it holds 0 to 255; the JSON test expects an input of 300 to end up as
        /// 0.
        /// </summary>
        public byte payState { get; set; }
        public int? paytype { get; set; }
        public string photo { get; set; }
        public string pName { get; set; }
        public string province { get; set; }
        /// <summary>
        /// Ticket number, the column PrintHelper matches when it looks up a member.
        /// </summary>
        public string regcode { get; set; }
        public string region { get; set; }
        /// <summary>
        /// This is a nullable int here, while member.reportLoss is a bool and the table column is
        /// an integer that defaults to 0.
        /// </summary>
        public int? reportLoss { get; set; }
        public string resetpwd { get; set; }
        /// <summary>
        /// Matches the eventmember.scenes text column; the tests show it decides which venues
        /// accept the ticket.
        /// </summary>
        public string scenes { get; set; }
        public bool? sex { get; set; }
        /// <summary>
        /// Not nullable, so an absent value reads as 0.
        /// </summary>
        public int signin { get; set; }
        public DateTime? signin_date { get; set; }
        public string ssID { get; set; }
        public DateTime? survey_date { get; set; }
        public int? ticketId { get; set; }
        public string ticketType { get; set; }
        public DateTime? updatedDate { get; set; }
        public int? updateFlag { get; set; }
        public string userPhoto { get; set; }
        public string zhunkaozheng { get; set; }
        public string zipcode { get; set; }
    }

    /// <summary>
    /// Flat record that pairs a field's id, name and description with a value for a user id.
    /// </summary>
    public class CustomFieldValue
    {
        public int id { get; set; }
        public string customVal { get; set; }
        public string field_describe { get; set; }
        public int field_id { get; set; }
        public string field_name { get; set; }
        public int user_id { get; set; }
        public string value { get; set; }
    }
}
