using System;
using System.Collections.Generic;
using System.Xml.Linq;


/// <summary>
/// Представление а/б тестов на клиенте
/// </summary>
public class ABTest
{
    #region Поля Id-шников компаний и групп а/б тестов
    /// <summary>
    /// Server-side test IDs. Groups arrive as strings such as "141" and are compared as text.
    /// </summary>
    private const string SHOW_TWO_MINIBUTTONS_TEST_ID = "140";
    private const string HIDE_SIGNIN_MINIBUTTON_TEST_ID = "150";
    private const string AUTOREBUY_TEST_ID = "200";
    private const string ENABLE_FB_LOGIN_REWARD_TEST_ID = "230";
    #endregion


    public ABTest()
    {
        // По умолчанию, в дефолтном а/б тесте ничего не включено
        AffectedGroups = null;
        ShowTwoMinibuttons = false;
        HideSigninMinibutton = false;
        AutorebuyThreshold = AutoRebuyThreshold.HIDE;
    }

    #region Свойства
    /// <summary>
    /// Поддерживаемые тесты (их список).
    /// 
    /// Если чего тест в конфиге не указан из тех, которые поддерживает текущая сборка, мы будем 
    /// всегда использовать дефолтные значения для тех параметров, которые контролируются 
    /// запущенным тестом
    /// </summary>
    public static List<string> SupportedTests
    {
        get
        {
            var list = new List<string>()
            {
                HIDE_SIGNIN_MINIBUTTON_TEST_ID,
                AUTOREBUY_TEST_ID
            };

            // The two-minibuttons test is supported on non-HD builds, or whenever APP_ID is 0.
            if (!AppConfig.IS_HD || AppConfig.APP_ID == 0)
            {
                list.Add(SHOW_TWO_MINIBUTTONS_TEST_ID);
            }

            // The login reward test is offered only to Facebook accounts, and SocialManager may
            // not exist yet.
            if (SocialManager.Instance != null && SocialManager.Instance.AccountType == AccountType.Facebook)
            {
                list.Add(ENABLE_FB_LOGIN_REWARD_TEST_ID);
            }

            return list;
        }
    }

    /// <summary>
    /// Затронутые группы всех тестов (их кодовые слова д/серверных моделей) 
    /// </summary>
    public List<string> AffectedGroups
    {
        // Stays null until Parse reads at least one test; it never becomes an empty list.
        get;
        private set;
    }

    /// <summary>
    /// Нужно ли показывать 2 мини-баттона на онлайн-информере (вместо 1 кнопки доставки покера)
    /// </summary>
    public bool ShowTwoMinibuttons
    {
        get;
        private set;
    }

    /// <summary>
    /// Нужно ли скрывать мини-баттон "Залогинься" на онлайн-информере (только для случая, когда, например, активен тест ShowTwoMinibuttons)
    /// </summary>
    public bool HideSigninMinibutton
    {
        get;
        private set;
    }

    /// <summary>
    /// Во сколько раз нужно умножить минимальный бай-ин для того, чтобы вычислить порог позволяющий отображать и переоткрывать авторебаи
    /// </summary>
    public AutoRebuyThreshold AutorebuyThreshold
    {
        get;
        private set;
    }
    #endregion

    #region Поля
    /// <summary>
    /// Дефолтный а/б тест, если не удалось прочитать данные с сервера. 
    /// </summary>
    public static ABTest Default
    {
        get
        {
            // Each call returns a new instance, so Parse can change its result without affecting
            // any other default.
            return new ABTest();
        }
    }
    #endregion

    #region

    /// <summary>
    /// Парсит входную последовательность тестов, возвращает полный объект а/б тестов
    /// </summary>    
    public static ABTest Parse(IEnumerable<XElement> _Tests)
    {
        ABTest res = Default;

        if (_Tests != null)
        {
            foreach (var item in _Tests)
            {
                string test = item.GetStrAttr("TEST");
                // Only GROUP is trimmed; a TEST value with surrounding spaces matches no case.
                string group = item.GetStrAttr("GROUP").Trim();

                // Заполняются группы, к которых относится полученный а/б тест
                Print.Log("Check ab-test: " + test + " with group: " + group);

                // Обработка каждого а/б теста
                switch (test)
                {
                    case SHOW_TWO_MINIBUTTONS_TEST_ID:
                        // An unknown group falls back to the default value rather than keeping an
                        // earlier one.
                        if (group == "141")
                        {
                            res.ShowTwoMinibuttons = false;
                        }
                        else if (group == "142")
                        {
                            res.ShowTwoMinibuttons = true;
                        }
                        else
                        {
                            res.ShowTwoMinibuttons = false;
                        }
                        break;
                    case AUTOREBUY_TEST_ID:
                        switch (group)
                        {
                            case "201":
                                res.AutorebuyThreshold = AutoRebuyThreshold.HIDE;
                                break;
                            case "202":
                                res.AutorebuyThreshold = AutoRebuyThreshold.LESS_BIG_BLIND;
                                break;
                            case "203":
                                res.AutorebuyThreshold = AutoRebuyThreshold.LESS_PERCENT_25;
                                break;
                            case "204":
                                res.AutorebuyThreshold = AutoRebuyThreshold.LESS_PERCENT_50;
                                break;
                            case "205":
                                res.AutorebuyThreshold = AutoRebuyThreshold.LESS_PERCENT_75;
                                break;
                            // Any group outside 201 to 205 hides autorebuys, the same as the
                            // default.
                            default:
                                res.AutorebuyThreshold = AutoRebuyThreshold.HIDE;
                                break;
                        }
                        break;
                    case HIDE_SIGNIN_MINIBUTTON_TEST_ID:
                        if (group == "151")
                        {
                            res.HideSigninMinibutton = false;
                        }
                        else if (group == "152")
                        {
                            res.HideSigninMinibutton = true;
                        }
                        else
                        {
                            res.HideSigninMinibutton = false;
                        }
                        break;
                }

                if (res.AffectedGroups == null)
                {
                    res.AffectedGroups = new List<string>();
                }
                // Groups are added in input order, and duplicates are kept.
                res.AffectedGroups.Add(group);
            }
        }

        return res;
    }

    /// <summary>
    /// Порог для вычисления мин.баллансы для переоткрытия авторебаев
    /// </summary>
    public enum AutoRebuyThreshold
    {
        /// <summary>
        /// Авторебаи скрываем
        /// </summary>
        HIDE = 0, 

        /// <summary>
        /// Баланс должен быть меньше ББ для того, чтобы авторебай переоткрылся
        /// </summary>
        LESS_BIG_BLIND = 1,

        /// <summary>
        /// Баланс должен быть меньше 25% от мин.бай-ина для того, чтобы авторебай переоткрылся
        /// </summary>
        LESS_PERCENT_25 = 2,

        /// <summary>
        /// Баланс должен быть меньше 50% от мин.бай-ина для того, чтобы авторебай переоткрылся
        /// </summary>
        LESS_PERCENT_50 = 3,

        /// <summary>
        /// Баланс должен быть меньше 75% от мин.бай-ина для того, чтобы авторебай переоткрылся
        /// </summary>
        LESS_PERCENT_75 = 4
    }

    #endregion
}
