/*
 * Turns LitJson JsonData records into EventMember and CustomFieldValue objects without letting
 * absent or malformed fields stop the conversion. Every field is read through the nested
 * supJsonData wrapper, whose indexer returns each value as text or null. That text then goes
 * through one of the ToSup or ToPure converters, which parse it and fall back to null or 0 when it
 * is missing or fails to convert. The Check methods compare a record's timestamp with a caller's
 * date to decide whether it has changed. The CopyExceptId overloads overwrite an existing object's
 * fields from a newly converted one while keeping its id. No state is kept between calls.
 */
using System;
using NLog;
using brasalio.model;
using LitJson;
namespace brasalio.common
{
    /// <summary>
    /// json工具类
    /// 把litjson数据转换为对象
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// 获取字符串格式的元素 或null
        /// null默认返回null
        /// </summary>
        /// <param name="ob"></param>
        /// <returns></returns>
        public   static string ToSupString(this object ob)
        {
            if (ob == null)
            {
                return null;
            }
            string res = ob.ToString();
            // Text whose lowercase form is "null", such as "NULL" or "Null", counts as missing, so
            // a value written as null text gives null rather than the four-letter string.
            if (res.ToLower() == "null")
            {
                return null;
            }
            return res;
           
        }

        /// <summary>
        /// 获取int类型的元素 或NULL
        /// 失败默认返回NULL
        /// </summary>
        /// <param name="ob"></param>
        /// <returns></returns>
        public   static int? ToSupInt(this object ob)
        {
            try
            {
                // Convert.ToInt32 would turn null into 0, so a missing value is checked first and
                // gives null; unparsable or out-of-range text reaches the catch. Text like "3.5" is
                // not accepted by the string overload and falls to null.
                if (ob == null)
                {
                    return null;
                }
                return Convert.ToInt32(ob);
            }
            catch
            {
                return null;
            }
           
        }

        /// <summary>
        /// 返回 0或者真实int
        /// 失败返回0
        /// </summary>
        /// <param name="ob"></param>
        /// <returns></returns>
        public   static int ToPureInt(this object ob)
        {
            try
            {
                // Unlike ToSupInt there is no null check here. Convert.ToInt32 turns a null object
                // into 0, and parse or overflow failures also give 0. So "42" gives 42, while
                // null, "abc" and "3000000000" all give 0 and cannot be told apart from a real 0.
                return Convert.ToInt32(ob);
            }
            catch
            {
                return 0;
            }

        }


        /// <summary>
        /// 把时间类型的元素转换为datetime 或null
        /// 失败默认返回null
        /// </summary>
        /// <param name="ob"></param>
        /// <returns></returns>
        public   static DateTime? ToSupDate(this object ob)
        {
            try
            {
                if (ob == null)
                {
                    return null;
                }
                // A string is parsed with the current culture's date rules, so the same text can
                // parse differently under different culture settings, and text that does not parse
                // gives null. A boxed DateTime, as CheckUpdate passes in, comes back unchanged.
                return Convert.ToDateTime(ob);
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        ///  返回bool 或者null
        /// </summary>
        /// <param name="ob"></param>
        /// <returns></returns>
        public   static bool? ToSupBool(this object ob)
        {
            try
            {
                // A string must be "True" or "False" in any letter case; "1" or "0" as text fails
                // and gives null. A null input is checked first, as Convert.ToBoolean would give false.
                if (ob == null)
                {
                    return null;
                }
                return Convert.ToBoolean(ob);
            }
            catch
            {
                return null;
            }

        }


        /// <summary>
        /// 返回byte或者 0
        /// </summary>
        /// <param name="ob"></param>
        /// <returns></returns>
        public     static byte ToPureByte(this object ob)
        {
            try
            {
                // A null input gives 0 through Convert.ToByte. Text outside 0 to 255, such as
                // "300" or "-1", overflows into the catch and also gives 0, as does non-numeric
                // text.
                return Convert.ToByte(ob);
            }
            catch
            {
                return 0;
            }

        }

        /// <summary>
        /// litjson  转化为EventMember对象
        /// </summary>
        /// <param name="jdd"></param>
        /// <returns></returns>
        public  static EventMember ToEventMember(this LitJson.JsonData jdd)
        {
                // The object is created before the try, so the caller always receives an instance,
                // even when a step inside fails. Fields set before a failure keep their values and
                // the rest stay at their defaults.
                EventMember em = new EventMember();
                try
                {
                    // The implicit conversion wraps jdd in supJsonData, whose indexer returns text
                    // or null and swallows lookup errors. Each key is therefore read on its own,
                    // and a missing key yields null here rather than an exception that would skip
                    // the remaining fields.
                    supJsonData jd = jdd;
                    // id, eventID and signin use ToPureInt, so a missing or unparsable value
                    // becomes 0. Nullable fields such as coupon use ToSupInt and stay null
                    // instead.
                    em.id = jd["id"].ToPureInt();
                    em.address = jd["address"].ToSupString();
                    em.birthday = jd["birthday"].ToSupString();
                    em.cardNo = jd["cardNo"].ToSupString();
                    em.city = jd["city"].ToSupString();
                    em.company = jd["company"].ToSupString();
                    em.companyTel = jd["companyTel"].ToSupString();
                    em.complaintState = jd["complaintState"].ToSupString();
                    em.contectPerson = jd["contectPerson"].ToSupString();
                    em.contectTel = jd["contectTel"].ToSupString();
                    em.coupon = jd["coupon"].ToSupInt();
                    em.createDate = jd["createDate"].ToSupDate();
                    em.cuntry = jd["cuntry"].ToSupString();
                    em.customVal = jd["customVal"].ToSupString();
                    em.delete_date = jd["delete_date"].ToSupDate();
                    em.department = jd["department"].ToSupString();
                    em.discount = jd["discount"].ToSupInt();
                    em.email = jd["email"].ToSupString();
                    // Boolean fields need the text True or False in any letter case; a value like
                    // 1 leaves the field null.
                    em.emailNotice = jd["emailNotice"].ToSupBool();
                    em.emailTaskid = jd["emailTaskid"].ToSupInt();
                    em.eName = jd["eName"].ToSupString();
                    em.enrollUser = jd["enrollUser"].ToSupBool();
                    em.eventID = jd["eventID"].ToPureInt();
                    em.fax = jd["fax"].ToSupString();
                    em.flag = jd["flag"].ToSupBool();
                    em.group = jd["group"].ToSupString();
                    em.groupid = jd["groupid"].ToSupString();
                    em.hashcode = jd["hashcode"].ToSupString();
                    em.headship = jd["headship"].ToSupString();
                    em.homeTel = jd["homeTel"].ToSupString();
                    em.hospital = jd["hospital"].ToSupString();
                    em.IDCard = jd["IDCard"].ToSupString();
                    em.industry = jd["industry"].ToSupString();
                    em.insertBy = jd["insertBy"].ToSupInt();
                    em.kaochang = jd["kaochang"].ToSupString();
                    em.main_user = jd["main_user"].ToSupInt();
                    em.memberID = jd["memberID"].ToSupString();
                    em.miID = jd["miID"].ToSupString();
                    em.mobile = jd["mobile"].ToSupString();
                    em.name = jd["name"].ToSupString();
                    em.orderid = jd["orderid"].ToSupInt();
                    em.otherEmail = jd["otherEmail"].ToSupString();
                    em.password = jd["password"].ToSupString();
                    // payState becomes 0 when it is missing, non-numeric or outside the byte
                    // range.
                    em.payState = jd["payState"].ToPureByte();
                    em.paytype = jd["paytype"].ToSupInt();
                    em.photo = jd["photo"].ToSupString();
                    em.pName = jd["pName"].ToSupString();
                    em.province = jd["province"].ToSupString();
                    em.regcode = jd["regcode"].ToSupString();
                    em.region = jd["region"].ToSupString();
                    em.reportLoss = jd["reportLoss"].ToSupInt();
                    em.resetpwd = jd["resetpwd"].ToSupString();
                    em.scenes = jd["scenes"].ToSupString();
                    em.sex = jd["sex"].ToSupBool();
                    em.signin = jd["signin"].ToPureInt();
                    em.signin_date = jd["signin_date"].ToSupDate();
                    em.ssID = jd["ssID"].ToSupString();
                    em.survey_date = jd["survey_date"].ToSupDate();
                    em.ticketId = jd["ticketId"].ToSupInt();
                    em.ticketType = jd["ticketType"].ToSupString();
                    em.updatedDate = jd["updatedDate"].ToSupDate();
                    em.updateFlag = jd["updateFlag"].ToSupInt();
                    em.userPhoto = jd["userPhoto"].ToSupString();
                    em.zhunkaozheng = jd["zhunkaozheng"].ToSupString();
                    em.zipcode = jd["zipcode"].ToSupString();

                }
                catch (Exception ex)
                {
                    // Only the exception message is logged, under the EventMember logger name; the
                    // partly filled object is still returned below.
                    LogManager.GetLogger("EventMember").Error(ex.Message);
                }
                return em;

        }


        /// <summary>
        /// litjson  转化为customvalue
        /// </summary>
        /// <param name="jdd"></param>
        /// <returns></returns>
        public static CustomFieldValue ToCustomFieldValue(this LitJson.JsonData jdd)
        {
            CustomFieldValue cfv = new CustomFieldValue();
            try
            {
                // The same wrapping as in ToEventMember applies, so each key is read on its own.
                // Missing keys give null, or 0 for field_id, id and user_id.
                supJsonData jd = jdd;
                cfv.customVal = jd["customVal"].ToSupString();
                cfv.field_describe = jd["field_describe"].ToSupString();
                cfv.field_id = jd["field_id"].ToPureInt();
                cfv.field_name = jd["field_name"].ToSupString();
                cfv.id = jd["id"].ToPureInt();
                cfv.user_id = jd["user_id"].ToPureInt();
                cfv.value = jd["value"].ToSupString();
            }
            catch (Exception ex)
            {
                LogManager.GetLogger("CustomFieldValue").Error(ex.Message);
            }
            return cfv;

        }


        /// <summary>
        /// false则数据没有更改
        /// </summary>
        /// <param name="jdd"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public   static bool CheckUpdate(this  LitJson.JsonData jdd,DateTime? dt)
        {
            supJsonData jd = jdd;
            // The record's updatedDate text is parsed; a missing or unparsable value becomes null.
            DateTime?  j =  jd["updatedDate"].ToSupDate();
            // dt is boxed and passed through ToSupDate, which hands back the same value or null,
            // so both operands are DateTime? values.
            DateTime? d = dt.ToSupDate();
            // A lifted comparison on nullable values is false when either side is null. So a
            // record without updatedDate, or a null dt, reports no change. Equal times also give
            // false; only a strictly later record date gives true.
            return j > d;
        }
        

        /// <summary>
        /// false则数据没有更改
        /// </summary>
        /// <param name="jdd"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public   static bool CheckCreateDate(this LitJson.JsonData jdd, DateTime? dt)
        {
            supJsonData jd = jdd;
            DateTime? j = jd["createDate"].ToSupDate();
            DateTime? d = dt.ToSupDate();
            // The same rule as CheckUpdate is applied to createDate: the result is true only when
            // both dates exist and the record's is strictly later.
            return j > d;
        }
        /// <summary>
        /// 获取user_id
        /// </summary>
        /// <param name="jdd"></param>
        /// <returns></returns>
        public static int GetUserId(this LitJson.JsonData jdd)
        {
            supJsonData jd = jdd;
            // A missing or unparsable user_id gives 0, which callers cannot tell apart from a real
            // 0.
            return jd["user_id"].ToPureInt();
        }


        /// <summary>
        /// 复制内容 除了id
        /// </summary>
        /// <param name="model"></param>
        /// <param name="clonedata"></param>
        public static void CopyExceptId(this EventMember model, EventMember clonedata)
        {
            // Copies the same fields that ToEventMember fills, apart from id. The model keeps its
            // identity while taking every other value from clonedata, including createDate and
            // updatedDate. Neither argument is checked, so a null model or clonedata throws
            // NullReferenceException at this first assignment.
            model.address = clonedata.address;
            model. birthday = clonedata.birthday;
            model. cardNo = clonedata.cardNo;
            model. city = clonedata.city;
            model. company = clonedata.company;
            model. companyTel = clonedata.companyTel;
            model. complaintState = clonedata.complaintState;
            model. contectPerson = clonedata.contectPerson;
            model. contectTel = clonedata.contectTel;
            model. coupon = clonedata.coupon;
            model. createDate = clonedata.createDate;
            model. cuntry = clonedata.cuntry;
            model. customVal = clonedata.customVal;
            model. delete_date = clonedata.delete_date;
            model. department = clonedata.department;
            model. discount = clonedata.discount;
            model. email = clonedata.email;
            model. emailNotice = clonedata.emailNotice;
            model. emailTaskid = clonedata.emailTaskid;
            model. eName = clonedata.eName;
            model. enrollUser = clonedata.enrollUser;
            model. eventID = clonedata.eventID;
            model. fax = clonedata.fax;
            model. flag = clonedata.flag;
            model. group = clonedata.group;
            model. groupid = clonedata.groupid;
            model. hashcode = clonedata.hashcode;
            model. headship = clonedata.headship;
            model. homeTel = clonedata.homeTel;
            model. hospital = clonedata.hospital;
            model. IDCard = clonedata.IDCard;
            model. industry = clonedata.industry;
            model. insertBy = clonedata.insertBy;
            model. kaochang = clonedata.kaochang;
            model. main_user = clonedata.main_user;
            model. memberID = clonedata.memberID;
            model. miID = clonedata.miID;
            model. mobile = clonedata.mobile;
            model. name = clonedata.name;
            model. orderid = clonedata.orderid;
            model. otherEmail = clonedata.otherEmail;
            model. password = clonedata.password;
            model. payState = clonedata.payState;
            model. paytype = clonedata.paytype;
            model. photo = clonedata.photo;
            model. pName = clonedata.pName;
            model. province = clonedata.province;
            model. regcode = clonedata.regcode;
            model. region = clonedata.region;
            model. reportLoss = clonedata.reportLoss;
            model. resetpwd = clonedata.resetpwd;
            model. scenes = clonedata.scenes;
            model. sex = clonedata.sex;
            model. signin = clonedata.signin;
            model. signin_date = clonedata.signin_date;
            model. ssID = clonedata.ssID;
            model. survey_date = clonedata.survey_date;
            model. ticketId = clonedata.ticketId;
            model. ticketType = clonedata.ticketType;
            model. updatedDate = clonedata.updatedDate;
            model. updateFlag = clonedata.updateFlag;
            model. userPhoto = clonedata.userPhoto;
            model. zhunkaozheng = clonedata.zhunkaozheng;
            model. zipcode = clonedata.zipcode;


        }
       

        /// <summary>
        /// Overwrites model's customVal, field_describe, field_id, field_name, user_id and value
        /// with clonedata's, leaving model.id unchanged, just as the EventMember overload keeps its
        /// id. Neither argument is checked for null.
        /// </summary>
        public static void CopyExceptId(this CustomFieldValue model, CustomFieldValue clonedata)
        {
            model.customVal = clonedata.customVal;
            model.field_describe = clonedata.field_describe;
            model.field_id = clonedata.field_id;
            model.field_name = clonedata.field_name;
            model.user_id=clonedata.user_id;
            model.value = clonedata.value;



        }


        /// <summary>
        /// 返回带有容错的 litjson对象
        /// </summary>
        public class supJsonData
        {
            /// <summary>
            /// Holds the wrapped LitJson value; it is set only through the implicit conversion
            /// below.
            /// </summary>
            JsonData jd = null;

           

            /// <summary>
            /// Wraps the given JsonData reference without copying it. A null model gives a wrapper
            /// whose indexer returns null for every key, because the lookup throws and is caught.
            /// </summary>
            public static implicit operator supJsonData(JsonData model)
                {
                    supJsonData tt = new supJsonData();
                    tt.jd = model;
                    return tt;
                }
            //填入key 返回对象的时候先判断 是否为null
            public  string this[string par] 
            {
                
                get
                {
                    
                        try
                        {
                            // Any exception from the lookup, such as one for a missing key, is
                            // caught and gives null. A value whose text is "null" in any case also
                            // gives null, so callers see null both for absent keys and for
                            // explicit nulls.
                            return this.jd[par].ToSupString();
                        }
                        catch
                        {
                            return null;
                        }

                   
                }
            }
        }
    }
}
