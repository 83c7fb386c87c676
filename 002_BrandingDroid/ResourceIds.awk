# Turns aapt's R.txt ("int drawable eye_24 0x7f020000") into the C# Resource class of the head.
{
    type = toupper(substr($2, 1, 1)) substr($2, 2)
    if (type == "Attr") type = "Attribute"
    if (!(type in seen)) { seen[type] = 1; order[++count] = type }
    members[type] = members[type] "\t\t\tpublic const int " $3 " = " $4 ";\n"
}
END {
    print "// Generated from the Android resources by aapt; do not edit."
    print "namespace Branding.Droid\n{\n\tpublic partial class Resource\n\t{"
    for (i = 1; i <= count; i++)
        printf "\t\tpublic partial class %s\n\t\t{\n%s\t\t}\n", order[i], members[order[i]]
    print "\t}\n}"
}
