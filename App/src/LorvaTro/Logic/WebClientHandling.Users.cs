/*
 * Turns add-user and modify-user requests from web clients into Net2 user records through
 * m_net2R2. Both methods run the same steps in order: check PIN uniqueness, resolve the
 * access-level name from the cached dictionaries, pass the image through ProcessImage, copy the
 * request into a Net2UserInfo, store it, and then attach the tokens one by one. Each returns an
 * ErrorMessages code. For a duplicate PIN or token it also puts the offending value in errorParam,
 * and HandleAddUser and HandleModifyUser send that result back to the client.
 */
using B;
using LorvaVikWebSocketClientHandling;
using LorvaVikWebSocketClientHandling.DAOs;
using Net2Base;
using Net2Base.DAO;
using Newtonsoft.Json;
using LorvaTro.DAO;
using System;
using System.Drawing;

namespace LorvaTro.Logic
{
  partial class WebClientHandling : IDisposable
  {
    /// <summary>
    /// Returns NO_ERROR only after the user and every token are stored. errorParam stays null
    /// unless a duplicate PIN or token was found.
    /// </summary>
    private ErrorMessages AddNet2User(AddUserRequest uar, out string errorParam)
    {
      errorParam = null;
      // The PIN check runs only when duplicates are not allowed and a PIN was sent. This method
      // passes -1 as the second argument, where ModifyNet2User passes the edited user's own id.
      if (!m_duplicatePinsAreAllowed && uar.pin != null)
      {
        if(m_net2R2.UserExists((int)uar.pin, -1))
        {
          // The reported PIN is zero-padded to m_pinLength. For example, pin 42 with a length of 4
          // gives "0042", the same form stored in PinCode below.
          errorParam = uar.pin.ToString().PadLeft(m_pinLength, '0');
          return ErrorMessages.ERR_DUPLICATE_PIN;
        }  
      }

      string departmentName;
      string accessLevelName;
      // Both ids must be present in the cached name dictionaries. If either is unknown, the
      // request is refused with NO_USER_UPDATE_PE before anything is written.
      if (m_dictDepIdNames.ContainsKey(uar.departmentId) && m_dictAccIdNames.ContainsKey(uar.accessLevelId))
      {
        departmentName = m_dictDepIdNames[uar.departmentId];
        accessLevelName = m_dictAccIdNames[uar.accessLevelId];
      }
      else
      {
        return ErrorMessages.NO_USER_UPDATE_PE;
      }

      Image image = BQ.A(uar.image);
      image = ProcessImage(image);

      Net2UserInfo nui = new Net2UserInfo()
      {
        Active = true,
        DepartmentId = uar.departmentId, DepartmentName = departmentName,
        AccessLevelId = uar.accessLevelId, AccessLevelName = accessLevelName
      };
      nui.ActivationDate = string.IsNullOrWhiteSpace(uar.activateDate) ? Net2UserInfo.SMALLEST_START_DATE : ScheduleTimeCalculator.c(uar.activateDate);
      nui.ExpiryDate = string.IsNullOrWhiteSpace(uar.expiryDate) ? Net2UserInfo.NEVER_EXPIRES_DATE : ScheduleTimeCalculator.c(uar.expiryDate);
      nui.Extension = uar.extension;
      nui.Fax = uar.fax;
      // fields must hold at least 14 entries; indices 0 to 13 map in order onto the Net2 custom
      // fields. A shorter list throws, and the dispatcher turns that into a general error.
      nui.Field1_100 = uar.fields[0];
      nui.Field2_100 = uar.fields[1];
      nui.Field3_50 = uar.fields[2];
      nui.Field4_50 = uar.fields[3];
      nui.Field5_50 = uar.fields[4];
      nui.Field6_50 = uar.fields[5];
      nui.Field7_50 = uar.fields[6];
      nui.Field8_50 = uar.fields[7];
      nui.Field9_50 = uar.fields[8];
      nui.Field10_50 = uar.fields[9];
      nui.Field11_50 = uar.fields[10];
      nui.Field12_50 = uar.fields[11];
      nui.Field13_Memo = uar.fields[12];
      nui.Field14_50 = uar.fields[13];
      nui.FirstName = uar.firstName;
      nui.MiddleName = uar.middleName;
      nui.Surname = uar.surName;
      // A missing PIN stays null here, whereas ModifyNet2User stores an empty string for the same
      // case.
      nui.PinCode = uar.pin == null ? null : uar.pin.ToString().PadLeft(m_pinLength, '0');
      nui.Telephone = uar.telephone;
      nui.AlarmUser = uar.isAlarmUser;
      nui.LockDownUser = uar.isLockdownExempt;
      nui.AntiPassbackUser = uar.isAntiPassback;

      // The user is created before any token is assigned. A token clash found below therefore
      // needs the DeleteUser call to undo the creation.
      int userId = m_net2R2.AddUser(nui, image);

      foreach (LorvaTro.DAO.Token_t token in uar.tokens)
      {
        if (!m_net2R2.AssignTokenToUser(userId, token))
        {
          m_logger.InfoFormat("Found a duplicate token: {0} for new user: '{1}', this user will be deleted now!.", token, nui.GetFullName());
          m_net2R2.DeleteUser(userId);
          errorParam = token.value;
          return ErrorMessages.ERR_DUPLICATE_TOKEN;
        }

        // A lost token is first assigned like any other token, and is then also passed to
        // AssignToken.
        if (token.isLost)
        {
          m_logger.DebugFormat("Marking token: '{0}' as lost.", token.value);
          m_net2R2.AssignToken(userId, token);
        }
      }
            
      // When m_addAdditionalLogging is set, the new user id is passed to AssignCardToCounter
      // together with the localized creation text.
      if (m_addAdditionalLogging)
      {
        string message = LanguageHandling.NewUserCreatedText();
        m_net2R2.AssignCardToCounter(message, userId);
      }
      return ErrorMessages.NO_ERROR;
    }

    /// <summary>
    /// Unlike AddNet2User, this takes the department from the stored record orgUserData, so a
    /// modify request cannot move a user to another department. An access-level id missing from the
    /// cache is still accepted when it is at or above ControllerProxy.eJ; the save then goes
    /// through SaveUserRecord with a null name.
    /// </summary>
    private ErrorMessages ModifyNet2User(ModifyUserRequest mur, Net2UserInfoImg orgUserData, out string errorParam)
    {
      string accessLevelName = null; //If not found, this is a update of card, we might not have webclient user rights for this, therefore we need to check if the current users rights are OK, in the DAO
      errorParam = null;
      bool m_net2R2AccessLevelIdIsForCardUpdate = false;
      if (m_dictAccIdNames.ContainsKey(mur.accessLevelId))
      {
        accessLevelName = m_dictAccIdNames[mur.accessLevelId];
      }
      else if (mur.accessLevelId >= ControllerProxy.eJ)
      {
        m_net2R2AccessLevelIdIsForCardUpdate = true;
      }
      else
      {
        return ErrorMessages.NO_USER_UPDATE_PE;
      }

      if (!m_duplicatePinsAreAllowed && mur.pin != null)
      {
        // mur.id is passed here, where AddNet2User passes -1.
        if(m_net2R2.UserExists((int)mur.pin, mur.id))
        {
          errorParam = mur.pin.ToString().PadLeft(m_pinLength, '0');
          return ErrorMessages.ERR_DUPLICATE_PIN;
        }
      }
    
      Image image = BQ.A(mur.image);
      image = ProcessImage(image);

      Net2UserInfo nui = new Net2UserInfo()
      {
        UserId = mur.id,
        Active = true,
        DepartmentId = orgUserData.DepartmentId,
        DepartmentName = orgUserData.DepartmentName,
        AccessLevelId = mur.accessLevelId,
        AccessLevelName = accessLevelName
      };
      nui.ActivationDate = string.IsNullOrWhiteSpace(mur.activateDate) ? Net2UserInfo.SMALLEST_START_DATE : ScheduleTimeCalculator.c(mur.activateDate);
      nui.ExpiryDate = string.IsNullOrWhiteSpace(mur.expiryDate) ? Net2UserInfo.NEVER_EXPIRES_DATE : ScheduleTimeCalculator.c(mur.expiryDate);
      nui.Extension = mur.extension;
      nui.Fax = mur.fax;
      nui.Field1_100 = mur.fields[0];
      nui.Field2_100 = mur.fields[1];
      nui.Field3_50 = mur.fields[2];
      nui.Field4_50 = mur.fields[3];
      nui.Field5_50 = mur.fields[4];
      nui.Field6_50 = mur.fields[5];
      nui.Field7_50 = mur.fields[6];
      nui.Field8_50 = mur.fields[7];
      nui.Field9_50 = mur.fields[8];
      nui.Field10_50 = mur.fields[9];
      nui.Field11_50 = mur.fields[10];
      nui.Field12_50 = mur.fields[11];
      nui.Field13_Memo = mur.fields[12];
      nui.Field14_50 = mur.fields[13];
      nui.FirstName = mur.firstName;
      nui.MiddleName = mur.middleName;
      nui.Surname = mur.surName;
      nui.PinCode = mur.pin == null ? "" : mur.pin.ToString().PadLeft(m_pinLength, '0');
      nui.Telephone = mur.telephone;
      nui.AlarmUser = mur.isAlarmUser;
      nui.LockDownUser = mur.isLockdownExempt;
      nui.AntiPassbackUser = mur.isAntiPassback;

      if (m_net2R2AccessLevelIdIsForCardUpdate)
      {
        // The third argument is true only when the stored user had an image and the processed
        // request image is null. For example, an existing photo plus an empty request image gives
        // true.
        m_net2R2.SaveUserRecord(nui, image, orgUserData.Image != null && image == null);
      }
      else
      {
        m_net2R2.UpdateUserRecord(nui, image, orgUserData.Image != null && image == null);
      }
      // ResetUserState runs after the record is saved and before tokens are handled.
      m_net2R2.ResetUserState(nui.UserId);

      foreach (LorvaTro.DAO.Token_t token in mur.tokens)
      {
        // Unlike AddNet2User, a duplicate token rolls nothing back: the record saved above stays
        // as saved, and any tokens after the clashing one are not processed.
        if (!m_net2R2.AssignTokenToUser(nui.UserId, token))
        {
          m_logger.InfoFormat("Found a duplicate token: {0} for modified user: '{1}'.", token.value, nui.GetFullName());
          errorParam = token.value;
          return ErrorMessages.ERR_DUPLICATE_TOKEN;
        }

        if (token.isLost)
        {
          m_logger.DebugFormat("Marking token: '{0}' as lost.", token.value);
          m_net2R2.AssignToken(nui.UserId, token);
        }
      }

      // When m_addAdditionalLogging is set, the localized modification text goes to
      // RevokeCardFromCounter for this user.
      if (m_addAdditionalLogging)
      {
        string message = LanguageHandling.UserMoodifiedText();

        m_net2R2.RevokeCardFromCounter(message, nui.UserId);
      }
      return ErrorMessages.NO_ERROR;
    }
  }
}
