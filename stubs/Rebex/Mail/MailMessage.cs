// Stand-in for Rebex.Mail (MailMessage, LinkedResource, Attachment) and Rebex.Mime.Headers.MailAddress
// (Rebex components are paid and not served): the members the callers use, on MimeKit.
using MimeKit;
using Rebex.Mime.Headers;

namespace Rebex.Mail
{
    public class MailMessage
    {
        private MimeMessage mime = new MimeMessage();
        private bool loaded;

        public string Subject
        {
            get => mime.Subject ?? string.Empty;
            set => mime.Subject = value;
        }

        public string? BodyHtml { get; set; }
        public string? BodyText { get; set; }
        public List<LinkedResource> Resources { get; } = new List<LinkedResource>();
        public List<Attachment> Attachments { get; } = new List<Attachment>();
        public MailAddressCollection From => new MailAddressCollection(mime.From);
        public MailAddressCollection To => new MailAddressCollection(mime.To);
        public MailAddressCollection CC => new MailAddressCollection(mime.Cc);
        public MailAddressCollection Bcc => new MailAddressCollection(mime.Bcc);

        /// <summary>Loads a whole message (.eml); it is sent as it was loaded.</summary>
        public void Load(string emlPath)
        {
            mime = MimeMessage.Load(emlPath);
            loaded = true;
        }

        internal MimeMessage ToMimeMessage()
        {
            if (loaded)
                return mime;
            var builder = new BodyBuilder { TextBody = BodyText, HtmlBody = BodyHtml };
            foreach (LinkedResource resource in Resources)
                builder.LinkedResources.Add(resource.Path).ContentId = resource.ContentId;
            foreach (Attachment attachment in Attachments)
                builder.Attachments.Add(attachment.FileName, attachment.Content, ContentType.Parse(attachment.MediaType));
            mime.Body = builder.ToMessageBody();
            return mime;
        }
    }

    public class MailAddressCollection
    {
        private readonly InternetAddressList list;

        internal MailAddressCollection(InternetAddressList list)
        {
            this.list = list;
        }

        public void Add(MailAddress address) => list.Add(new MailboxAddress(address.DisplayName, address.Address));
    }

    public class LinkedResource
    {
        public LinkedResource(string path, string contentId)
        {
            Path = path;
            ContentId = contentId;
        }

        public string Path { get; }
        public string ContentId { get; }
    }

    public class Attachment
    {
        public string FileName { get; private set; } = string.Empty;
        public string MediaType { get; private set; } = "application/octet-stream";
        public byte[] Content { get; private set; } = Array.Empty<byte>();

        public void SetContent(Stream content, string fileName, string mediaType)
        {
            using var copy = new MemoryStream();
            content.CopyTo(copy);
            Content = copy.ToArray();
            FileName = fileName;
            MediaType = mediaType;
        }
    }
}

namespace Rebex.Mime.Headers
{
    public class MailAddress
    {
        public MailAddress(string address) : this(address, string.Empty)
        {
        }

        public MailAddress(string address, string name)
        {
            Address = address;
            DisplayName = name;
        }

        public string Address { get; }
        public string DisplayName { get; }
    }
}
