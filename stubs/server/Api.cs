// Stand-in for the suite's server, for runs and tests here: the API endpoints that the suite's code calls
// (DalmeVel/Services/*, MelreMex LogonService, UploadService, LogUtil). Each answer is
// {"success":..,"message":..,"errCode":..,"data":..} with data in the shape its caller reads, computed from the
// request, from the seed file (users with roles/user info/zjjg, customers with their account set, system date,
// the salts of the two sign-in clients, reference lists) and from what was uploaded, kept in memory.
// No rules beyond what the callers read.
namespace ServerStub
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using Dict = System.Collections.Generic.Dictionary<string, object>;

    internal class Api
    {
        /// <summary>
        /// Uploads that are kept as they come and answered with success; queries read them back.
        /// </summary>
        private static readonly HashSet<string> Uploads = new HashSet<string>
        {
            "sdp/stxx/jcxx/insertlog", "sap/fpxx/xxfp/importFpXxFromKhd", "sap/djxx/qdtz/savekhfpcj",
            "sap/djxx/pjsb/savepjsb", "sap/ztjc/wldw/importwldw", "sap/ztye/kmye/importkmye",
            "sap/ztye/kmye/importwldwye", "sap/pzxx/pzgl/import", "sap/ztkm/kjkm/insert", "sap/ztkm/kjkm/import",
            "sap/pzxx/qmcl/jzcl", "sap/pjxx/pjgl/import", "stp/sbxx/csye/importsbcsye", "stp/sbxx/sbgl/importsbbjg"
        };

        private const string SmsCodes = "sdp/sms/vcode/getinitpwdvcode";

        private readonly object gate = new object();

        private readonly Dict seed;

        private readonly List<Dict> users;

        private readonly List<Dict> customers;

        private readonly Dictionary<string, Dict> sessions = new Dictionary<string, Dict>();

        private readonly Dictionary<string, List<Dict>> store = new Dictionary<string, List<Dict>>();

        private readonly string uploadFolder;

        private readonly Random random = new Random();

        public Api(Dict seed, string uploadFolder)
        {
            this.seed = seed;
            this.uploadFolder = uploadFolder;
            users = List(seed, "users");
            customers = List(seed, "customers");
        }

        public string Store(string path)
        {
            lock (gate)
            {
                return Program.Json.Serialize(Records(path));
            }
        }

        public object Call(string path, Dict form, Dictionary<string, byte[]> files, string token)
        {
            lock (gate)
            {
                if (path == "sdp/yhxx/yhgl/userauthentication")
                {
                    return SignIn(Text(form, "ciphertext"));
                }

                Dict user;
                if (token == null || !sessions.TryGetValue(token, out user))
                {
                    return Reply(false, "00020000008", null, null);
                }

                if (Uploads.Contains(path))
                {
                    Save(path, form);
                    return Ok(null);
                }

                Dict customer;
                switch (path)
                {
                    // The signed-in user: roles, user info, agency info, password.
                    case "sdp/yhxx/yhgl/getuserrole":
                        return user.ContainsKey("roles") ? Ok(user["roles"]) : Reply(false, "00020000002", null, null);
                    case "sdp/stxx/jcxx/getsystemtime":
                        var date = Text(seed, "systemDate");
                        return Ok(new Dict { { "date", string.IsNullOrEmpty(date) ? DateTime.Now.ToString("yyyyMMddHHmmss") : date } });
                    case "sdp/yhxx/yhgl/findbaseuserinfo":
                        var info = Find(users, "mtNo", Text(form, "mtNo")) ?? user;
                        return Ok(new Dict { { "userName", Text(info, "userName") }, { "mobilePhone", Text(info, "mobilePhone") }, { "loginCount", Text(info, "loginCount") } });
                    case "sdp/jcgl/zjjggl/findbyuserid":
                    case "sdp/jcgl/zjjggl/findFtspZjZjxxByQyUserId4Login":
                        return user.ContainsKey("zjjg") ? Ok(user["zjjg"]) : Reply(false, "00020020001", null, null);
                    case "sdp/jcgl/yhgl/resetpwd":
                        var target = Find(users, "id", Text(form, "resetpwduserId")) ?? user;
                        if (Text(target, "password") != Text(form, "oldPwd")) return Reply(false, null, "原密码错误", null);
                        SetPassword(target, Text(form, "newPwd"));
                        return Ok(null);

                    // SMS code for the first-logon password change: issued here, kept in the store, checked, used once.
                    case SmsCodes:
                        if (string.IsNullOrEmpty(Text(user, "mobilePhone"))) return Reply(false, null, "用户未绑定手机号", null);
                        var code = new Dict { { "vcodeId", Guid.NewGuid().ToString("N") }, { "vcode", random.Next(1000000).ToString("D6") }, { "userId", user["id"] }, { "mobilePhone", user["mobilePhone"] } };
                        Save(path, code);
                        return Ok(new Dict { { "vcodeId", code["vcodeId"] } });
                    case "sdp/sms/vcode/checkvcode":
                        var issued = Find(Records(SmsCodes), "vcodeId", Text(form, "vcodeId"));
                        if (issued == null || Text(issued, "vcode") != Text(form, "vcode")) return Reply(false, null, "验证码错误", null);
                        issued["checked"] = true;
                        return Ok(null);
                    case "sdp/sms/vcode/resetpassword":
                        issued = Find(Records(SmsCodes), "vcodeId", Text(form, "vcodeId"));
                        if (issued == null || !true.Equals(issued.ContainsKey("checked") ? issued["checked"] : null)) return Reply(false, null, "验证码无效", null);
                        issued["checked"] = "used";
                        SetPassword(Find(users, "id", Text(issued, "userId")), Text(form, "password"));
                        return Ok(null);

                    // Customers (seed), paged and filtered by the request's fields; uploads change them.
                    case "sdp/khxx/khgl/querlistbyzjnameorcode":
                    case "sdp/khxx/khgl/querlistbyztzjnameorcode":
                    case "sdp/khxx/khgl/querysimplekhxxlist":
                        return Ok(Page(Filter(customers, form), form, false));
                    case "sap/ztxx/ztgl/listnotusebyqyzuserid":
                        return Ok(Filter(customers, form).Select(Qyz).ToList());
                    case "sdp/khxx/khgl/querysimplekhztxxlist":
                        return Ok(Page(Filter(customers, form).Select(Qyz).ToList(), form, false));
                    case "sdp/khxx/khgl/queryFtspInfraCustomerVOByUserId":
                        return Ok(Page(Filter(customers.Select(TaxInfo), form), form, true));
                    case "sdp/khxx/khgl/findkhswxxbyid":
                        customer = Find(customers, "id", Text(form, "khxxId"));
                        return customer == null ? NoCustomer() : Ok(customer);
                    case "sap/ztxx/ztgl/findbykhid":
                        customer = Find(customers, "id", Text(form, "khId"));
                        return customer == null ? NoCustomer() : customer.ContainsKey("ztxx") ? Ok(customer["ztxx"]) : Reply(false, "00020020002", null, null);
                    case "sdp/khxx/khgl/updatebasekhxx":
                    case "sdp/khxx/khgl/saveKhSwxxAndDsfZh":
                        var sent = form.Values.OfType<Dict>().FirstOrDefault();
                        customer = sent == null ? null : Find(customers, "id", Text(sent, "id"));
                        if (customer == null) return sent == null ? Reply(false, "00020000004", null, null) : NoCustomer();
                        foreach (var field in sent.Where(f => f.Value != null && f.Key != "id")) customer[field.Key] = field.Value;
                        Save(path, form);
                        return Ok(null);
                    case "sdp/khxx/khgl/importszhdxx":
                        if (Find(customers, "id", Text(form, "khId")) == null) return NoCustomer();
                        Save(path, form);
                        return Ok(null);

                    // Files: the bytes are saved, the answer names the stored file.
                    case "sdp/wjxx/wjgl/upload":
                        byte[] bytes;
                        if (!files.TryGetValue("fileStream", out bytes)) return Reply(false, "00020000003", null, null);
                        var record = new Dict((form["file"] as Dict) ?? new Dict());
                        var id = Guid.NewGuid().ToString("N");
                        var fileName = id + (Text(record, "suffix") ?? Path.GetExtension(Text(form, "fileStream")));
                        File.WriteAllBytes(Path.Combine(uploadFolder, fileName), bytes);
                        record["originalName"] = form["fileStream"];
                        record["fileName"] = fileName;
                        record["path"] = Path.Combine(uploadFolder, fileName);
                        record["size"] = bytes.Length;
                        Save(path, record);
                        return Ok(new Dict { { "fileName", fileName }, { "fileInfoId", id }, { "thumbnailId", null } });

                    // Invoices and balances: answered from what was uploaded.
                    case "sap/fpxx/xxfp/querybykhid":
                        customer = Find(customers, "id", Text(form, "khId"));
                        if (customer == null) return NoCustomer();
                        return Ok(Filter(Items("sap/fpxx/xxfp/importFpXxFromKhd", "fpxxVOList"), new Dict { { "xfSbh", Text(customer, "gsswdjNo") }, { "ssQj", Text(form, "ssQj") } }));
                    case "sap/fpxx/cgfp/importbykhid":
                        customer = Find(customers, "id", Text(form, "khId"));
                        if (customer == null) return NoCustomer();
                        if (Find(Records("sap/pzxx/qmcl/jzcl"), "ztZtxxId", AccountSet(customer), "kjQj", Text(form, "ssQj")) != null)
                        {
                            return Reply(true, null, Text(form, "ssQj") + "已经结账", null);
                        }
                        Save(path, form);
                        return Ok(null);
                    case "sap/fpxx/cgfp/querybykhid":
                        return Ok(Filter(Items("sap/fpxx/cgfp/importbykhid", "cgfpList"), form));
                    case "sap/ztjc/wldw/exportwldw":
                        return Ok(Filter(Items("sap/ztjc/wldw/importwldw", "wldwList"), form));
                    case "sap/ztkm/kjkm/export":
                        customer = Find(customers, "id", Text(form, "khId"));
                        if (customer == null) return NoCustomer();
                        if (AccountSet(customer) == null) return Reply(false, "00020020002", null, null);
                        var accounts = Items("sap/ztkm/kjkm/insert", "kjkm").Concat(Items("sap/ztkm/kjkm/import", "kjkmList"));
                        return Ok(Filter(accounts, new Dict { { "ztZtxxId", AccountSet(customer) } }));
                    case "sap/ztkm/kjkm/checkkmye":
                        var balances = Filter(Items("sap/ztye/kmye/importkmye", "kmyeList"), new Dict { { "ztZtxxId", Text(form, "ztId") }, { "kmId", Text(form, "kmId") } });
                        return Ok(new Dict { { "Msg", balances.Count > 0 ? "科目有余额" : "科目无余额" } });
                    case "stp/sbxx/csye/listsbcsyeswlbye":
                        return Ok(Filter(Items("stp/sbxx/csye/importsbcsye", "csyeList"), form));

                    // Reference lists of the seed ("lists": {"<path>": [...]}), filtered by the request's fields.
                    case "stp/sbxx/csye/listsbcsyexm":
                    case "stp/sbxx/csye/listsbcsyeswlb":
                    case "stp/sbxx/sbgl/querysbb":
                    case "stp/sbxx/sbgl/getsbbdatabw":
                    case "sap/ztjc/bbhl/listbblbbyztztxxid":
                        return Ok(Filter(List((seed.ContainsKey("lists") ? seed["lists"] : null) as Dict, path), form));
                    case "stp/sbxx/cks/listbgd":
                        return Ok(Page(Filter(List((seed.ContainsKey("lists") ? seed["lists"] : null) as Dict, path), form), form, true));

                    // Batch: each item is a call of its url with its other fields; answers keyed by url#index under data.
                    case "tyywcz":
                        var answers = new Dict();
                        var items = (form.ContainsKey("list") ? form["list"] as object[] : null) ?? new object[0];
                        for (int i = 0; i < items.Length; i++)
                        {
                            var item = (Dict)items[i];
                            var call = item.Where(f => f.Key != "url").ToDictionary(f => f.Key, f => f.Value);
                            answers[Text(item, "url") + "#" + i] = Call(Text(item, "url"), call, files, token);
                        }
                        return Ok(answers);
                }

                return Reply(false, "00020000001", null, null);
            }
        }

        internal static Dict Reply(bool success, string errCode, string message, object data)
        {
            return new Dict { { "success", success }, { "message", message }, { "errCode", errCode }, { "data", data } };
        }

        private static Dict Ok(object data)
        {
            return Reply(true, null, "操作成功", data);
        }

        private static Dict NoCustomer()
        {
            return Reply(false, "00020000006", "客户不存在", null);
        }

        /// <summary>
        /// The clients send md5hex(name + salt + md5hex(salt + password)), each with its own salt (seed "salts").
        /// </summary>
        private Dict SignIn(string ciphertext)
        {
            foreach (var user in users)
            {
                foreach (var salt in (object[])seed["salts"])
                {
                    if (Md5(Text(user, "name") + salt + Md5(salt + Text(user, "password"))) == ciphertext)
                    {
                        var token = Guid.NewGuid().ToString("N");
                        sessions[token] = user;
                        return Ok(new Dict { { "token", token }, { "mtNo", user["mtNo"] }, { "curuserId", user["id"] } });
                    }
                }
            }
            // data is an object (no token), so the clients show the message as the sign-in's result.
            return Reply(false, "000003", "用户名或密码错误", new Dict());
        }

        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// A changed password ends the first logon (loginCount "0").
        /// </summary>
        private static void SetPassword(Dict user, string password)
        {
            user["password"] = password;
            if (Text(user, "loginCount") == "0") user["loginCount"] = "1";
        }

        private static string AccountSet(Dict customer)
        {
            return customer.ContainsKey("ztxx") ? Text((Dict)customer["ztxx"], "id") : null;
        }

        /// <summary>
        /// A customer as QyzInfo, with its account set's period.
        /// </summary>
        private static Dict Qyz(Dict customer)
        {
            var qyz = new Dict { { "khxxId", Text(customer, "id") }, { "khMc", Text(customer, "name") }, { "khBh", Text(customer, "code") }, { "KhxxNsrsbh", Text(customer, "gsswdjNo") } };
            var accountSet = customer.ContainsKey("ztxx") ? (Dict)customer["ztxx"] : new Dict();
            foreach (var key in new[] { "id", "startYear", "startMonth", "currYear", "currMonth" })
            {
                if (accountSet.ContainsKey(key)) qyz[key] = accountSet[key];
            }
            return qyz;
        }

        /// <summary>
        /// A customer as TaxSwxxInfo: its tax number is the registration number until one is saved.
        /// </summary>
        private static Dict TaxInfo(Dict customer)
        {
            var info = new Dict(customer);
            if (!info.ContainsKey("nsrsbh")) info["nsrsbh"] = Text(customer, "gsswdjNo");
            return info;
        }

        private void Save(string path, Dict record)
        {
            if (!store.ContainsKey(path)) store[path] = new List<Dict>();
            store[path].Add(record);
        }

        private List<Dict> Records(string path)
        {
            return store.ContainsKey(path) ? store[path] : new List<Dict>();
        }

        /// <summary>
        /// The items of a list (or single object) field of every upload to path, each with the upload's own text
        /// fields (khId, ssQj, ztZtxxId...) where the item has none.
        /// </summary>
        private List<Dict> Items(string path, string field)
        {
            var items = new List<Dict>();
            foreach (var record in Records(path))
            {
                var value = record.ContainsKey(field) ? record[field] : null;
                foreach (var sent in (value as object[] ?? new[] { value }).OfType<Dict>())
                {
                    var item = new Dict(sent);
                    foreach (var text in record.Where(f => f.Value is string && string.IsNullOrEmpty(Text(item, f.Key))))
                    {
                        item[text.Key] = text.Value;
                    }
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>
        /// Keeps the items that match each non-empty text field of the request that they carry; nameOrCode and khMc
        /// match part of the name or code. Paging fields are left to Page.
        /// </summary>
        private static List<Dict> Filter(IEnumerable<Dict> items, Dict form)
        {
            return items.Where(item => form.All(field =>
            {
                var wanted = field.Value as string;
                if (string.IsNullOrEmpty(wanted) || field.Key == "pageIndex" || field.Key == "pageSize") return true;
                if (field.Key == "nameOrCode" || field.Key == "khMc")
                {
                    return (Text(item, "name") ?? string.Empty).Contains(wanted) || (Text(item, "code") ?? string.Empty).Contains(wanted);
                }
                return Text(item, field.Key) == null || Text(item, field.Key) == wanted;
            })).ToList();
        }

        /// <summary>
        /// One page (pageIndex from 1; a repeated field counts with its first value) with the total count.
        /// </summary>
        private static Dict Page(List<Dict> items, Dict form, bool textTotal)
        {
            int index, size;
            if (!int.TryParse((Text(form, "pageIndex") ?? "1").Split(',')[0], out index) || index < 1) index = 1;
            if (!int.TryParse((Text(form, "pageSize") ?? string.Empty).Split(',')[0], out size) || size < 1) size = Math.Max(1, items.Count);
            return new Dict
            {
                { "list", items.Skip((index - 1) * size).Take(size).ToList() },
                { "total", textTotal ? (object)items.Count.ToString() : items.Count },
                { "pageIndex", index.ToString() },
                { "pageSize", size.ToString() }
            };
        }

        private static Dict Find(List<Dict> items, string key, string value, string key2 = null, string value2 = null)
        {
            if (string.IsNullOrEmpty(value)) return null;
            return items.FirstOrDefault(item => Text(item, key) == value && (key2 == null || Text(item, key2) == value2));
        }

        private static List<Dict> List(Dict owner, string key)
        {
            var list = owner != null && owner.ContainsKey(key) ? owner[key] as object[] : null;
            return (list ?? new object[0]).OfType<Dict>().ToList();
        }

        private static string Text(Dict owner, string key)
        {
            return owner != null && owner.ContainsKey(key) && owner[key] != null ? Convert.ToString(owner[key], CultureInfo.InvariantCulture) : null;
        }
    }
}
